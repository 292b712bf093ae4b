using UnityEngine;

/// <summary>
/// Each T has one static main. The first instance registered wins.
/// </summary>
public abstract class MonoInjector<T> : MonoBehaviour where T : MonoInjector<T> {
    /// <summary>
    /// Singletones - mimimalistic script dependency injection
    /// </summary>
    public static T main;

	/// <summary>
	/// Registers the injection.
	/// </summary>
	/// <param name="overwrite">If set to <c>true</c> allow doing twice</param>
	/// <param name="injection">Injection.</param>
    protected static void RegisterInjection(bool overwrite, T injection) {
        // An overwrite replaces the existing instance without any log.
        if (main == null || overwrite) {
            main = injection;
        }
    }
    /// <summary>
    /// Registers the injection.
    /// </summary>
    /// <param name="injection">Injection.</param>
    protected static void RegisterInjection(T injection) {
        // A later instance is logged and ignored. main keeps the first one.
        if (main != null) {
            Debug.Log(injection.name + " is not the first registering for injection!");
        } else {
            RegisterInjection(false, injection);
        }
    }
}

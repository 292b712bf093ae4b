/*
 * Registers itself as the shared UnicornController instance on Awake; nothing else.
 */
using UnityEngine;

public class UnicornController : MonoInjector<UnicornController> {

    void Awake() {
        RegisterInjection(this);
    }
}

// Stand-in for the game engine's sound, animation, vibration, network ping and immediate-mode
// GUI. Sound and vibration print one line on standard output. Written from the callers in src/.
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;

        public void PlayOneShot(AudioClip clip) { Console.WriteLine("Sound: plays " + clip.name + " once at volume " + volume); }
        public void PlayDelayed(float delay) { Console.WriteLine("Sound: plays " + clip.name + " after " + delay + " s at volume " + volume); }
        public void Stop() { Console.WriteLine("Sound: stops " + clip.name); }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
    }

    public static class Handheld
    {
        public static void Vibrate() { Console.WriteLine("Device: vibrates"); }
    }

    // Sends one real echo request to GAME_PING_HOST (default 127.0.0.1), never to the address
    // that the game names.
    public sealed class Ping
    {
        volatile bool answered;
        public bool isDone { get { return answered; } }

        public Ping(string address)
        {
            string host = Environment.GetEnvironmentVariable("GAME_PING_HOST");
            try
            {
                new System.Net.NetworkInformation.Ping().SendPingAsync(string.IsNullOrEmpty(host) ? "127.0.0.1" : host, 1000)
                    .ContinueWith(t => answered = t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion && t.Result.Status == IPStatus.Success);
            }
            catch (Exception) { }
        }
    }

    public static class GUI
    {
        internal static string pressed;
        internal static List<string> drawn = new List<string>();
        internal static List<string> lastPass = new List<string>();

        public static Matrix4x4 matrix { get; set; }

        public static void Box(Rect position, string text) { drawn.Add("box " + text); }

        // True in the pass in which the player loop presses this label, for the first such button.
        public static bool Button(Rect position, string text)
        {
            drawn.Add("button " + text);
            if (pressed != text) return false;
            pressed = null;
            return true;
        }
    }
}

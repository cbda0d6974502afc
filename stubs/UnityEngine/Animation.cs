// Stand-in for UnityEngine (Unity engine API): Animator and ParticleSystem, timed by Time (nothing moves or is drawn).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal float stateLength;
        internal float stateTime;

        // The state's clip length in seconds.
        public float length { get { return stateLength; } }

        // Time in the state, in clip lengths (1 = played once).
        public float normalizedTime { get { return stateTime; } }
    }

    public sealed class Animator : Behaviour
    {
        // Every state stands for a blank clip of this length.
        const float clipLength = 1f;
        double stateStart = double.NaN;

        // Starts the named state from its beginning.
        public void Play(string stateName)
        {
            stateStart = Time.timeD;
        }

        // No state machine here: a parameter leads to no other state.
        public void SetBool(string name, bool value) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // A state never played is the default one, counted from when it is first looked at.
            if (double.IsNaN(stateStart))
                stateStart = Time.timeD;
            return new AnimatorStateInfo { stateLength = clipLength, stateTime = (float)((Time.timeD - stateStart) / clipLength) };
        }
    }

    public sealed class ParticleSystem : Component
    {
        float systemDuration = 5f;
        double playStart = double.NaN;
        bool stopped;

        public struct MainModule
        {
        }

        // One cycle of the system, in seconds.
        public float duration { get { return systemDuration; } }

        public MainModule main { get { return new MainModule(); } }

        public void Play()
        {
            playStart = Time.timeD;
            stopped = false;
        }

        public void Stop() { stopped = true; }

        // Alive for one cycle after playing; a system never played plays on its own from when it is first looked at.
        public bool IsAlive()
        {
            if (stopped)
                return false;
            if (double.IsNaN(playStart))
                playStart = Time.timeD;
            return Time.timeD - playStart < systemDuration;
        }
    }
}

// Stand-in for the Unity engine, written from the scripts' calls: sound (no device: nothing is heard,
// the host prints what plays), sprites, the animator, and the UI with its events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>Plays in game time: a clip for its length, or until Stop while it loops.</summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool playOnAwake;
        public AudioMixerGroup outputAudioMixerGroup;
        AudioClip playing;
        float start, end;
        bool looping;
        List<(AudioClip clip, float volumeScale, float end)> shots = new List<(AudioClip, float, float)>();

        // Turned off while it loops, the clip ends after the pass that is playing.
        public bool loop
        {
            get => looping;
            set
            {
                if (looping && !value && playing != null)
                    end = start + playing.length * (MathF.Floor((Time.time - start) / playing.length) + 1);
                looping = value;
            }
        }

        public bool isPlaying => Sounds().Any();

        public void Play()
        {
            playing = clip;
            start = Time.time;
            end = start + (clip?.length ?? 0);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) shots.Add((clip, volumeScale, Time.time + clip.length));
        }

        public void Stop()
        {
            playing = null;
            shots.Clear();
        }

        internal IEnumerable<(AudioClip clip, float volume)> Sounds()
        {
            if (playing != null && (looping || Time.time < end)) yield return (playing, volume);
            foreach (var shot in shots)
                if (Time.time < shot.end) yield return (shot.clip, volume * shot.volumeScale);
        }

        internal override Component Copy(GameObject to)
        {
            AudioSource copy = (AudioSource)base.Copy(to);
            copy.shots = new List<(AudioClip, float, float)>();
            return copy;
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public struct AnimatorStateInfo
    {
    }

    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        internal StateMachineBehaviour Copy() => (StateMachineBehaviour)MemberwiseClone();
    }

    /// <summary>A trigger enters the state of that name, which calls OnStateEnter on its behaviour.</summary>
    public class Animator : Component
    {
        public Dictionary<string, StateMachineBehaviour> states = new Dictionary<string, StateMachineBehaviour>();

        /// <summary>
        /// A known trigger calls OnStateEnter at once, inside SetTrigger, and an unknown one is
        /// ignored; Unity enters the state when the animator next updates and warns about an
        /// unknown parameter.
        /// </summary>
        public void SetTrigger(string name)
        {
            if (states.TryGetValue(name, out StateMachineBehaviour behaviour))
                behaviour.OnStateEnter(this, new AnimatorStateInfo(), 0);
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour => states.Values.OfType<T>().FirstOrDefault();

        internal override Component Copy(GameObject to)
        {
            Animator copy = (Animator)base.Copy(to);
            copy.states = states.ToDictionary(s => s.Key, s => s.Value.Copy());
            return copy;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        internal readonly SortedDictionary<string, float> parameters = new SortedDictionary<string, float>();

        /// <summary>
        /// Any name is stored and true returned; Unity returns false and sets nothing when the
        /// mixer exposes no parameter of that name.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }

    public class UnityEvent<T0>
    {
        UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call) => calls += call;
        public void Invoke(T0 arg0) => calls?.Invoke(arg0);
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        float fill = 1;

        public float fillAmount
        {
            get => fill;
            set => fill = Math.Clamp(value, 0, 1);
        }
    }

    /// <summary>A value set by code or by the player is clamped and fires onValueChanged when it changes.</summary>
    public class Slider : Component
    {
        public float minValue, maxValue = 1;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        float current;

        public float value
        {
            get => current;
            set
            {
                float clamped = Math.Clamp(value, minValue, maxValue);
                if (clamped == current) return;
                current = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

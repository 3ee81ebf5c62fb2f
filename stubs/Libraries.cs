// Plain stand-ins, not the libraries: TextMeshPro (TMPro), Cinemachine, Feel (MoreMountains) and
// AI Navigation. They hold what the game sets and print a line where a player would see or hear something.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour { public string text = ""; }
    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }
    public class TMP_InputField : MonoBehaviour { public string text = ""; }
}

namespace Unity.Cinemachine
{
    public class CinemachineCamera : MonoBehaviour { public int Priority; }
}

namespace Unity.AI.Navigation
{
    public class NavMeshSurface : MonoBehaviour
    {
        public void BuildNavMesh() => Debug.Log("NavMesh: built");
    }
}

namespace MoreMountains.Feedbacks
{
    public class MMF_Player : MonoBehaviour
    {
        public void PlayFeedbacks() => Debug.Log($"Feedback: {name}");
    }
}

namespace MoreMountains.Tools
{
    public struct MMSoundManagerPlayOptions
    {
        public bool Loop, Persistent;
        public float Volume;
        public MMSoundManager.MMSoundManagerTracks MmSoundManagerTrack;
        public static MMSoundManagerPlayOptions Default => new() { Volume = 1f };
    }

    /// <summary>A sound manager that lives across scenes; each clip plays on an AudioSource of its own.</summary>
    public class MMSoundManager : MonoBehaviour
    {
        public enum MMSoundManagerTracks { Music }
        public static MMSoundManager Instance { get; private set; }

        private void Awake()
        {
            if (Instance != null && Instance != this) { Destroy(gameObject); return; }
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public AudioSource PlaySound(AudioClip clip, MMSoundManagerPlayOptions options)
        {
            var source = new GameObject("MMAudioSource").AddComponent<AudioSource>();
            source.transform.SetParent(transform);
            source.clip = clip;
            source.Play();
            Debug.Log($"Sound ({options.MmSoundManagerTrack}): {clip.name}");
            return source;
        }
    }
}

/*
 * A persistent singleton that plays the serialized tracks on MMSoundManager's music track in
 * shuffled order, one clip at a time. When a playlist runs out it reshuffles and avoids repeating
 * the last clip straight away. Playback stops when this object is destroyed.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using MoreMountains.Tools;
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    [SerializeField] private List<AudioClip> _tracks = new();
    
    private readonly List<AudioClip> _playlist = new();
    private int _currentIndex;
    private AudioSource _currentSource;

    public static MusicPlayer Instance { get; private set; }

    private void Awake()
    {
        // A second instance, for example one from a reloaded scene, destroys itself so the first
        // one keeps playing.
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        // With no tracks no loop starts, which avoids indexing an empty playlist.
        if (_tracks.Count == 0) return; 

        BuildShuffledPlaylist();
        PlaybackLoopAsync(destroyCancellationToken).Forget();

    }

    private async UniTaskVoid PlaybackLoopAsync(System.Threading.CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            AudioClip clip = _playlist[_currentIndex];
            MMSoundManagerPlayOptions options = MMSoundManagerPlayOptions.Default;
            options.Loop = false;
            options.MmSoundManagerTrack = MMSoundManager.MMSoundManagerTracks.Music;
            options.Volume = 1f;
            options.Persistent = true;
            _currentSource =  MMSoundManager.Instance.PlaySound(clip, options);
            // The loop moves on once the source stops playing or becomes null.
            await UniTask.WaitWhile(() => _currentSource != null && _currentSource.isPlaying, cancellationToken: token);
            _currentIndex++;
            if (_currentIndex >= _playlist.Count)
            {
                BuildShuffledPlaylist();
                _currentIndex = 0;
            }
        }
    }

    private void BuildShuffledPlaylist()
    {
        // Сохраняем последний трек, чтобы не повторить его сразу при смене микса
        AudioClip lastClip = _playlist.Count > 0 ? _playlist[^1] : null;
        _playlist.Clear();
        _playlist.AddRange(_tracks);
        
        // This is a Fisher-Yates shuffle: each position i swaps with a random j in 0..i, because
        // Random.Range's int upper bound is exclusive.
        for (int i = _playlist.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            (_playlist[i], _playlist[j]) = (_playlist[j], _playlist[i]);
        }
        if (_playlist.Count > 1 && lastClip != null)
        {
            // If the previous order ended with C and the new one starts with C, C is swapped to
            // second place, which needs at least two clips.
            if (_playlist[0] == lastClip)
                (_playlist[0], _playlist[1]) = (_playlist[1], _playlist[0]);
        }
    }
}

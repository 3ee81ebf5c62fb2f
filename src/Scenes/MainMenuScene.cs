using MoreMountains.Tools;
using System.Collections.Generic;
using UnityEngine;
using static SceneFile;

public static class MainMenuScene
{
    public static void Build()
    {
        Transform canvas = Make("Canvas").transform;
        Text<TMPro.TextMeshProUGUI>("Title", canvas, "Зоомагазин");
        Add<MainMenuSceneUI>(canvas.gameObject,
            "_startGameButton", Button("StartGameButton", canvas, "Начать игру"),
            "_socialButton", Button("SocialButton", canvas, "Мы в соцсетях"),
            "_fadeCanvasGroup", Make("Fade", canvas).AddComponent<CanvasGroup>(),
            "_socialUrl", "https://example.com/petshop");

        Make("MMSoundManager").AddComponent<MMSoundManager>();
        var tracks = new List<AudioClip>();
        for (int i = 1; i <= 3; i++)
        {
            tracks.Add(AudioClip.Create($"Track{i}", 44100 * 20, 2, 44100, false));
        }

        Add<MusicPlayer>(Make("MusicPlayer"), "_tracks", tracks);
    }
}

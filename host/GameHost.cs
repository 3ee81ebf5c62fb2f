// The start: plays Unity's part for the game. It registers the two scenes, runs frames, and carries out
// typed commands; after each one it prints the screen (each visible text as "Name: text").
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The host keeps no state of its own; each command finds its targets afresh through scene-wide
/// object searches and acts through the static engine, scene and input hooks.
/// </summary>
public class GameHost
{
    public const string Help = "Commands: click NAME, type NAME TEXT, press KEY, hold KEY SECONDS, face NAME, walk NAME, wait SECONDS, quit (keys: e, f1, mouse0, mouse1)";

    /// <summary>
    /// With noMenu the game scene loads directly and its builder gets false; otherwise the menu
    /// scene loads first and the game scene is only registered.
    /// </summary>
    public GameHost(bool noMenu = false)
    {
        SynchronizationContext.SetSynchronizationContext(null);
        Engine.Reset();
        SceneManager.Register("MainMenu", MainMenuScene.Build);
        SceneManager.Register("SampleScene", () => SampleScene.Build(!noMenu));
        SceneManager.LoadScene(noMenu ? "SampleScene" : "MainMenu");
    }

    /// <summary>Carries out one command and returns what it printed, the screen last.</summary>
    public string Run(string command)
    {
        SynchronizationContext.SetSynchronizationContext(null);
        TextWriter console = Console.Out;
        var output = new StringWriter();
        // Everything the command and the screen print is caught in this buffer, and the finally
        // block restores the real console even when a command throws, such as a number that
        // float.Parse rejects.
        Console.SetOut(output);
        try
        {
            // Splitting into at most three parts keeps the text of a type command whole: "type
            // Name hello world" gives "type", "Name" and "hello world". An empty line gives one
            // empty word, which falls to the help text.
            Execute(command.Trim().Split(' ', 3));
            // One more frame runs after every command, so its effects show in the screen printed
            // next.
            Engine.Frame();
            PrintScreen();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    void Execute(string[] words)
    {
        string name = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "click":
                // Only an interactable button with the exact name counts, and the first match
                // wins.
                Button button = Object.FindObjectsByType<Button>(FindObjectsSortMode.None).FirstOrDefault(b => b.name == name && b.interactable);
                if (button == null) Console.WriteLine($"No button {name} to click");
                else button.onClick.Invoke();
                break;
            case "type":
                TMP_InputField field = Object.FindObjectsByType<TMP_InputField>(FindObjectsSortMode.None).FirstOrDefault(f => f.name == name);
                if (field == null) Console.WriteLine($"No input field {name}");
                else field.text = words.Length > 2 ? words[2] : "";
                break;
            case "press":
                Hold(name, 0);
                break;
            case "hold":
                Hold(name, Number(words[2]));
                break;
            case "wait":
                Wait(Number(name));
                break;
            case "face":
            case "walk":
                // A missing network manager or player object leaves player null, which is reported
                // as "No player".
                Transform player = NetworkManager.Singleton?.LocalClient.PlayerObject?.transform;
                Transform target = Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).FirstOrDefault(t => t.name == name);
                if (player == null || target == null) Console.WriteLine(player == null ? "No player" : $"No object {name}");
                else if (words[0] == "face") Face(player, Center(target));
                else Walk(player, Center(target));
                break;
            default:
                Console.WriteLine(Help);
                break;
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same on any system locale.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// Aims at the collider's bounds centre when the target has a collider, otherwise at its pivot.
    /// </summary>
    static Vector3 Center(Transform target) => target.GetComponent<Collider>()?.bounds.center ?? target.position;

    static void Wait(float seconds)
    {
        // The frame count is seconds divided by the current deltaTime, rounded: with a deltaTime
        // of 0.02, "wait 1" runs 50 frames and "wait 0" runs none.
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) Engine.Frame();
    }

    static void Hold(string key, float seconds)
    {
        // The mouse names map to buttons; any other key goes under the keyboard, so "f1" becomes
        // "<Keyboard>/f1".
        string path = key switch { "mouse0" => "<Mouse>/leftButton", "mouse1" => "<Mouse>/rightButton", _ => "<Keyboard>/" + key };
        InputAction.Set(path, 1f);
        Wait(seconds);
        // This extra frame means a press of 0 seconds still gets one frame with the key down; a
        // longer hold also prints the screen while the key is still held, before release.
        Engine.Frame();
        if (seconds > 0) PrintScreen();
        InputAction.Set(path, null);
    }

    /// <summary>Moves the mouse, frame by frame, until the player's camera looks at the point.</summary>
    static void Face(Transform player, Vector3 point)
    {
        Transform camera = player.GetComponentsInChildren<Transform>().First(t => t.name == "Camera");
        for (int i = 0; i < 50; i++)
        {
            Vector3 to = (point - camera.position).normalized, forward = camera.forward;
            // Signed heading difference in degrees, wrapped by DeltaAngle into -180..180: a camera
            // facing +z with the point along +x gives 90.
            float yaw = Mathf.DeltaAngle(MathF.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, MathF.Atan2(to.x, to.z) * Mathf.Rad2Deg);
            // Positive when the camera looks above the point.
            float pitch = (MathF.Asin(forward.y) - MathF.Asin(to.y)) * Mathf.Rad2Deg;
            if (MathF.Abs(yaw) < 0.1f && MathF.Abs(pitch) < 0.1f) break;
            // The y part is negated pitch, so a camera looking too high gets a downward delta. At
            // PlayerController's default look sensitivity of 0.1, the factor of 10 turns by
            // roughly the whole error in one frame.
            InputAction.Set("<Mouse>/delta", new Vector2(yaw, -pitch) * 10f);
            Engine.Frame();
        }
        // Clearing the delta stops the camera turning after the loop.
        InputAction.Set("<Mouse>/delta", null);
    }

    /// <summary>Holds the movement keys towards the point until the player stands within reach of it.</summary>
    static void Walk(Transform player, Vector3 point)
    {
        for (int i = 0; i < 1500; i++)
        {
            Vector3 to = point - player.position;
            // Only horizontal distance counts, so a target above or below the player is still
            // reachable.
            to.y = 0;
            if (to.magnitude < 1.5f) break;
            // In the player's local frame x is strafe and z is forward, matching how
            // PlayerController reads Move: a point straight to the right gives (1, 0), the D
            // direction only.
            Vector3 local = Quaternion.Inverse(player.rotation) * to.normalized;
            InputAction.Set("<Keyboard>/wasd", new Vector2(local.x, local.z));
            Engine.Frame();
        }
        InputAction.Set("<Keyboard>/wasd", null);
    }

    /// <summary>
    /// A "--" line separates the screen from the command's own output. It lists only active,
    /// non-empty texts, then every image with its fill as a whole percent, then the names of any
    /// outlined renderers.
    /// </summary>
    static void PrintScreen()
    {
        Console.WriteLine("--");
        foreach (TMP_Text text in Object.FindObjectsByType<TMP_Text>(FindObjectsSortMode.None).Where(t => t.isActiveAndEnabled && t.text != ""))
            Console.WriteLine($"{text.name}: {text.text}");
        foreach (Image image in Object.FindObjectsByType<Image>(FindObjectsSortMode.None))
            Console.WriteLine($"{image.name}: {image.fillAmount:P0}");
        if (OutlineRendererFeature.HighlightedRenderers.Count > 0)
            Console.WriteLine("Outlined: " + string.Join(", ", OutlineRendererFeature.HighlightedRenderers.Select(r => r.name)));
    }
}

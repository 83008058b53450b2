// The host's part that Unity's scene and player do, which are not written here: builds the scene in
// code as its inspector would, runs frames at a fixed step and delivers a player's taps and swipes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// Wait turns seconds into whole frames of this length, so Wait(0.5f) runs 30 frames and
    /// Wait(0.15f) runs 9.
    /// </summary>
    public const float Step = 1f / 60;

    public readonly GameController game;
    public readonly MenuController menu;
    public readonly SelectSpinnerController select;
    public readonly MenuSpinnerController menuSpinner;

    /// <summary>A fresh scene; its first frame runs Awake and Start, and the start screen shows.</summary>
    public Host()
    {
        // This must come before any component is added. It empties the behaviour list and sets
        // Time.time to 0; without it, the previous scene's behaviours would still get every frame.
        PlayerLoop.Reset();
        var video = Make<VideoController>("video");
        // One object carries both the game's spinner RectTransform and the select screen's spinner
        // Image, so the turning and the chosen sprite belong together.
        var spinnerObject = new GameObject("spinner");

        game = Make<GameController>("game");
        game.spinner = spinnerObject.AddComponent<RectTransform>();
        game.clockText = Make<TMP_Text>("clock");
        game.counterText = Make<TMP_Text>("counter");
        game.placeText = Make<TMP_Text>("place");
        game.timeBonusGroup = Group("timeBonus", false);
        game.popupGroup = Group("popup", false);
        game.gameGroup = Group("game", false);
        game.endGroup = Group("end", false);
        game.helpImage = Make<Image>("help");
        game.audioSource = Make<AudioSource>("spinSound");
        game.clips = new[] { AudioClip.Create("spin1", 88200, 1, 44100, false), AudioClip.Create("spin2", 110250, 1, 44100, false) };
        game.vc = video;

        select = Make<SelectSpinnerController>("select");
        select.gc = game;
        select.startGroup = Group("start", true);
        // Select and menu hold the very same CanvasGroup objects as the game, so a fade started by
        // one controller is what the others read.
        select.endGroup = game.endGroup;
        select.gameGroup = game.gameGroup;
        select.selectGroup = Group("select", false);
        select.spinnerImage = spinnerObject.AddComponent<Image>();
        // Spinner ids run 0 to 3, and only 0 and 1 start available.
        select.spinners = Enumerable.Range(0, 4).Select(id => Spinner(id, id < 2)).ToArray();
        select.vc = video;

        menu = Make<MenuController>("menu");
        menu.gc = game;
        menu.sc = select;
        menu.startGroup = select.startGroup;
        menu.gameGroup = game.gameGroup;
        menu.endGroup = game.endGroup;
        menu.selectGroup = select.selectGroup;
        menu.audioSource = Make<AudioSource>("clickSound");
        // 8820 / 44100 makes the click 0.2 s long.
        menu.audioSource.clip = AudioClip.Create("click", 8820, 1, 44100, false);
        menu.vc = video;

        var menuSpinnerObject = new GameObject("menuSpinner");
        // The RectTransform is added to the same object before the controller, so
        // GetComponent<RectTransform>() on the controller finds it, as Show relies on.
        menuSpinnerObject.AddComponent<RectTransform>();
        menuSpinner = menuSpinnerObject.AddComponent<MenuSpinnerController>();
        menuSpinner.normalSpeed = 90;
        menuSpinner.fastSpeed = 600;

        PlayerLoop.Frame(Step);
    }

    private static T Make<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    private static CanvasGroup Group(string name, bool shown)
    {
        var group = Make<CanvasGroup>(name);
        // Alpha and blocksRaycasts move together, so a hidden group is both invisible and deaf to
        // taps.
        group.alpha = shown ? 1 : 0;
        group.blocksRaycasts = shown;
        return group;
    }

    /// <summary>Blank placeholder sprites, named for what they show.</summary>
    private static SpinnerInfo Spinner(int id, bool avalible)
    {
        var spinner = new SpinnerInfo
        {
            id = id,
            locked = new Sprite { name = "locked" + id },
            unlocked = new Sprite { name = "unlocked" + id },
            gameSprite = new Sprite { name = "spinner" + id },
            image = Make<Image>("button" + id),
            avalible = avalible,
        };
        spinner.image.sprite = avalible ? spinner.unlocked : spinner.locked;
        return spinner;
    }

    public void Wait(float seconds)
    {
        // The frame count is seconds / Step rounded to the nearest whole number, so a wait under
        // half a frame, or a negative one, runs no frame at all.
        for (var i = 0; i < Math.Round(seconds / Step); i++)
        {
            PlayerLoop.Frame(Step);
        }
    }

    /// <summary>What a button does: calls the named object's public method with its argument.</summary>
    public void Tap(string target, string method, string arg)
    {
        // The dictionary is built anew on each call, and a target other than the four names throws
        // KeyNotFoundException.
        var behaviour = new Dictionary<string, MonoBehaviour> { ["menu"] = menu, ["select"] = select, ["game"] = game, ["menuSpinner"] = menuSpinner }[target];
        // GetMethod without binding flags finds only public methods. An unknown name yields null,
        // and the Invoke below then throws NullReferenceException.
        var info = behaviour.GetType().GetMethod(method);
        // The one text argument is converted to each parameter's type with invariant culture, and
        // a method without parameters ignores it. An exception thrown inside the method comes back
        // wrapped in TargetInvocationException.
        info.Invoke(behaviour, info.GetParameters().Select(p => Convert.ChangeType(arg, p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
    }

    /// <summary>A drag on the top or bottom half of the game screen, moved by dx, dy pixels.</summary>
    public void Swipe(bool top, float dx, float dy)
    {
        // StartDrag reads the pointer at the origin and EndDrag reads it at (dx, dy), so the drag
        // vector is exactly (dx, dy), and no frame runs between the two calls.
        Input.mousePosition = new Vector3(0, 0, 0);
        game.StartDrag();
        Input.mousePosition = new Vector3(dx, dy, 0);
        game.EndDrag(top);
    }

    public string Show()
    {
        string Shown(string name, CanvasGroup group) => $"{name} {group.alpha:0.00}{(group.blocksRaycasts ? " takes taps" : "")}";
        string Plays(AudioSource source) => $"{source.clip?.name} {(source.isPlaying ? "playing" : "not playing")} at {source.time:0.00} s";
        return string.Join("\n",
            string.Join(", ", Shown("start", menu.startGroup), Shown("select", menu.selectGroup), Shown("game", menu.gameGroup),
                Shown("end", menu.endGroup), Shown("popup", game.popupGroup), Shown("bonus", game.timeBonusGroup)),
            $"help {game.helpImage.color.a:0.00}, clock {game.clockText.text}, score {game.counterText.text}, place {game.placeText.text}",
            $"spinner {game.spinner.eulerAngles.z:0.0} deg, sprite {select.spinnerImage.sprite?.name}; buttons {string.Join(" ", select.spinners.Select(s => s.image.sprite.name))}",
            $"spin clip {Plays(game.audioSource)}; click {Plays(menu.audioSource)}; menu spinner {menuSpinner.GetComponent<RectTransform>().eulerAngles.z:0.0} deg");
    }
}

/*
 * Adds a sample window to the game's main and pause menus, a key toggle, a crafting panel and
 * extra recipe lists, all set up in OnLoad only when the overlay is available. OnLoad creates the
 * screen with Draw as its content callback. Draw then reads and changes the widget fields on each
 * call. The game-screen change handler and Draw share _log, and both lock it.
 */
using System.Collections.Generic;
using System.IO;

namespace MenuButtons;

public sealed class MenuButtonsMod : Kiln.Mod
{
    /// <summary>
    /// Set only in OnLoad, before the menu entries and key binding that call it are registered, so
    /// those callbacks never see the null placeholder.
    /// </summary>
    private Kiln.UiScreen _screen = null!;
    private Kiln.UiImage _mark = null!;
    /// <summary>
    /// Index into Places of the highlighted item; starting at 0 means the toast names the first
    /// place until another is picked.
    /// </summary>
    private int _selected;
    private int _clicks;
    private float _volume = 0.5f;
    private string _note = "";
    /// <summary>
    /// Index into Choices, written by the combo box in Draw.
    /// </summary>
    private int _dropdown;
    /// <summary>
    /// Holds the eight most recent screen-change lines. It is written by the change handler and
    /// read by Draw, always under a lock on itself.
    /// </summary>
    private readonly List<string> _log = new();

    /// <summary>
    /// Range slicing sends the first two ids to the subcategory and the last two to the tab.
    /// </summary>
    private static readonly uint[] HandRecipes = [3647579549u, 600408661u, 1498713992u, 573557460u];
    private static readonly string[] Places = ["Embervale", "Revelwood", "Nomad Highlands", "Kindlewastes"];
    private static readonly string[] Choices = ["Game look", "Kiln look"];

    private static readonly Kiln.UiText Label = Kiln.UiText.Of(("en", "Kiln"), ("de", "Kiln"), ("fr", "Kiln"));
    private static readonly Kiln.UiText ScreenTitle = Kiln.UiText.Of(("en", "Kiln sample screen"), ("de", "Kiln-Beispielfenster"));

    /// <summary>The sub-screen the game shows under it. Blank when there is none.</summary>
    private static string HudPart(Kiln.GameScreen s) => s.Hud == Kiln.HudScreen.None ? "" : $" / {s.Hud}";

    public override void OnLoad()
    {
        // Returning here leaves _screen and _mark unassigned and registers nothing, so nothing
        // reads them.
        if (!Kiln.Ui.Available)
        {
            Log.Info("menubuttons: no overlay here (dedicated server or no kiln.ui): nothing to do");
            return;
        }

        // Draw checks this for null before showing it.
        _mark = Kiln.Ui.LoadImage(Path.Combine(Context.Info.Directory, "kiln-mark.png"));

        _screen = Kiln.Ui.Screen(ScreenTitle, Draw, new Kiln.UiScreenOptions
        {
            Style = Kiln.UiStyle.Window,
            Width = 660f,
            Height = 560f,
        });
        _screen.Opened += () => Log.Info("menubuttons: screen opened");
        _screen.Closed += () => Log.Info("menubuttons: screen closed");

        // One entry each on the main and the pause menu.
        var (main, pause) = Kiln.Ui.Menus.AddToBoth(Label, () => _screen.Open(), order: 10);
        // Either returned entry may be null, so each menu is reported separately.
        Log.Info($"menubuttons: main menu entry {(main != null ? "added" : "unavailable")}, pause menu entry {(pause != null ? "added" : "unavailable")}");

        Kiln.KeyBindings.Register("menubuttons.screen", "F7", () => _screen.Toggle(),
            "Open the menu buttons sample screen");

        // Every change of the game's screen is logged; the last eight are kept for the sample screen.
        Kiln.Ui.Screens.Changed += (before, now) =>
        {
            // A crafting screen with workshop 42 and recipe 0 appends ", station, workshop
            // 0x0000002a, recipe 0x00000000", because x8 pads the hex to eight digits.
            var line = $"{before.Kind} -> {now.Kind} ({now.State}{HudPart(now)}" +
                (now.Crafting is { } c ? $", {(c.AtStation ? "station" : "own crafting")}, workshop 0x{c.Workshop:x8}, recipe 0x{c.Recipe:x8}" : "") + ")";
            Log.Info($"menubuttons: screen {line}");
            lock (_log)
            {
                _log.Add(line);
                // Dropping index 0 after each add caps the list at eight: the ninth line pushes
                // out the oldest one.
                if (_log.Count > 8)
                    _log.RemoveAt(0);
            }
        };

        // A panel shown on the game's crafting screens.
        Kiln.Ui.Crafting.AddPanel(Kiln.UiText.Of(("en", "Kiln: recipe"), ("de", "Kiln: Rezept")), (ui, c) =>
        {
            ui.Text(c.AtStation ? "A crafting station" : "Your own crafting");
            // A workshop id of 0 is shown as the player's own crafting.
            ui.TextDisabled(c.Workshop != 0 ? $"Workshop 0x{c.Workshop:x8}" : "Workshop: the player's own");
            ui.Text(c.Recipe != 0 ? $"Selected recipe 0x{c.Recipe:x8}" : "No recipe selected");
            // The log button appears only when a recipe is selected.
            if (c.Recipe != 0 && ui.Button("Log this recipe", 0, 0))
                Log.Info($"menubuttons: recipe 0x{c.Recipe:x8} at workshop 0x{c.Workshop:x8}{(c.AtStation ? " (station)" : "")}");
        });

        // Items in the game's own recipe lists.
        var picks = Kiln.Ui.Crafting.AddSubcategory(0, -1, Kiln.UiText.Of(("en", "Kiln picks"), ("de", "Kiln-Auswahl")), HandRecipes[..2]);
        var own = Kiln.Ui.Crafting.AddTab(0, Kiln.UiText.Of(("en", "Kiln"), ("de", "Kiln")), HandRecipes[2..]);
        Log.Info($"menubuttons: crafting subcategory {(picks != null ? "added" : "unavailable")}, tab {(own != null ? "added" : "unavailable")}; screens {(Kiln.Ui.Screens.Available ? "on" : "off")}");
    }

    private void Draw(Kiln.UiDraw ui)
    {
        // Fixed sizes are multiplied by the UI scale, so at scale 1.5 the mark is drawn 72 by 72.
        var s = ui.Scale;
        if (_mark != null)
        {
            ui.Image(_mark, 48f * s, 48f * s);
            ui.SameLine();
        }
        ui.TextWrapped("A Kiln screen opened from the game's own menu (or F7). It has the mouse and keyboard while it is open; Escape closes it.");

        ui.Separator("Game screen");
        var g = Kiln.Ui.Screens.Current;
        ui.Text($"{g.Kind}: {g.State}{HudPart(g)}, language {g.Language}, frame {g.Frame}");
        lock (_log)
            foreach (var line in _log)
                ui.TextDisabled(line);

        ui.Separator("Widgets");
        if (ui.BeginChild("menubuttons.list", 220f * s, 170f * s))
            for (var i = 0; i < Places.Length; i++)
                if (ui.Selectable(Places[i], _selected == i))
                    _selected = i;
        // EndChild runs whether or not BeginChild returned true, keeping the two calls paired.
        ui.EndChild();
        ui.SameLine();
        if (ui.BeginChild("menubuttons.right", 0f, 170f * s))
        {
            ui.Slider("Volume", ref _volume, 0f, 1f);
            // 64 is the most characters the note accepts.
            ui.InputText("Note", ref _note, 64);
            if (ui.Combo("Look", ref _dropdown, Choices))
                Log.Info($"menubuttons: look {Choices[_dropdown]}");
            if (ui.Button($"Clicked {_clicks}x"))
                _clicks++;
            ui.SameLine();
            if (ui.Button("Toast"))
                Kiln.Hud.Toast($"{Places[_selected]}: {_note}", Kiln.ToastKind.Positive, 4.0);
        }
        ui.EndChild();

        ui.Spacing();
        // The button is 120 units wide scaled by s, and its height is passed as 0.
        if (ui.Button("Close", 120f * s, 0f))
            ui.CloseScreen();
    }
}

// A plain stand-in for the game's Kiln mod API, loader and overlay (drawn as text), which can't be had here.

namespace Kiln;

public record ModInfo(string Directory);
public record ModContext(ModInfo Info);

public abstract class Mod
{
    public ModContext Context { get; set; } = null!;
    public abstract void OnLoad();

    protected static class Log
    {
        public static void Info(string line) => Console.WriteLine(line);
    }
}

public class UiText(Dictionary<string, string> texts)
{
    public static UiText Of(params (string, string)[] texts) => new(texts.ToDictionary());
    public override string ToString() => texts.GetValueOrDefault(Ui.Screens.Current.Language) ?? texts["en"];
}

public record UiImage(string Path);
public enum UiStyle { Window }
public enum HudScreen { None, Inventory }
public enum ToastKind { Positive }

public class UiScreenOptions
{
    public UiStyle Style;
    public float Width, Height;
}

public class UiScreen(UiText title, Action<UiDraw> draw, UiScreenOptions options)
{
    public bool IsOpen { get; private set; }
    public event Action? Opened, Closed;

    public void Open()
    {
        if (!IsOpen)
            Toggle();
    }

    public void Toggle() => ((IsOpen = !IsOpen) ? Opened : Closed)?.Invoke();

    internal void Draw(UiDraw ui)
    {
        ui.Text($"== {title} ({options.Width}x{options.Height}) ==");
        draw(ui);
        if (ui.Closing)
            Toggle();
    }
}

public record MenuEntry(UiText Label, Action Click, int Order);

public class Menus
{
    public List<MenuEntry> Main { get; } = [];
    public List<MenuEntry> Pause { get; } = [];

    public (MenuEntry?, MenuEntry?) AddToBoth(UiText label, Action onClick, int order)
    {
        Main.Add(new(label, onClick, order));
        Pause.Add(Main[^1]);
        return (Main[^1], Pause[^1]);
    }
}

public record CraftingScreen(bool AtStation, uint Workshop, uint Recipe);
public record GameScreen(string Kind, string State, HudScreen Hud, string Language, long Frame = 0, CraftingScreen? Crafting = null);

public class GameScreens
{
    public GameScreen Current { get; internal set; } = new("MainMenu", "Menu", HudScreen.None, "en");
    public bool Available => true;
    public event Action<GameScreen, GameScreen>? Changed;

    public void Go(GameScreen now) => Changed?.Invoke(Current, Current = now with { Frame = Current.Frame });
}

public record RecipeList(UiText Label, uint[] Recipes);

public class CraftingUi
{
    public List<Action<UiDraw, CraftingScreen>> Panels { get; } = [];
    public List<RecipeList> Lists { get; } = [];

    public void AddPanel(UiText title, Action<UiDraw, CraftingScreen> draw) => Panels.Add((ui, crafting) =>
    {
        ui.Text($"== {title} ==");
        draw(ui, crafting);
    });

    public RecipeList? AddSubcategory(int tab, int position, UiText label, uint[] recipes) => AddTab(position, label, recipes);

    public RecipeList? AddTab(int position, UiText label, uint[] recipes)
    {
        Lists.Add(new(label, recipes));
        return Lists[^1];
    }
}

public static class Ui
{
    private static List<UiScreen> _screens = [];

    public static bool Available { get; set; }
    public static Menus Menus { get; private set; } = new();
    public static GameScreens Screens { get; private set; } = new();
    public static CraftingUi Crafting { get; private set; } = new();

    // Null where the file is missing.
    public static UiImage LoadImage(string path) => File.Exists(path) ? new(path) : null!;

    public static UiScreen Screen(UiText title, Action<UiDraw> draw, UiScreenOptions options)
    {
        _screens.Add(new(title, draw, options));
        return _screens[^1];
    }

    public static void Frame(UiDraw ui)
    {
        Screens.Current = Screens.Current with { Frame = Screens.Current.Frame + 1 };
        _screens.Where(s => s.IsOpen).ToList().ForEach(s => s.Draw(ui));
        if (Screens.Current.Crafting is { } crafting)
            Crafting.Panels.ForEach(draw => draw(ui, crafting));
    }

    public static void Reset() => (Menus, Screens, Crafting, _screens, KeyBindings.All) = (new(), new(), new(), [], []);
}

public static class KeyBindings
{
    public static List<(string Id, string Key, Action Action, string Description)> All { get; internal set; } = [];

    public static void Register(string id, string key, Action action, string description) => All.Add((id, key, action, description));
    public static void Press(string key) => All.Where(b => b.Key == key).ToList().ForEach(b => b.Action());
}

public static class Hud
{
    public static void Toast(string text, ToastKind kind, double seconds) => Console.WriteLine($"toast ({kind}, {seconds}s): {text}");
}

// A click on a label, or a value typed into it, acts in this frame.
public class UiDraw(float scale = 1f, string? label = null, string? value = null)
{
    internal bool Closing;
    public float Scale => scale;

    private bool Show(string line, string text = "")
    {
        Console.WriteLine(line);
        return text == label;
    }

    public void Text(string text) => Show(text);
    public void TextDisabled(string text) => Show($"  {text}");
    public void TextWrapped(string text) => Show(text);
    public void Separator(string text) => Show($"-- {text} --");
    public void Image(UiImage image, float width, float height) => Show($"[{Path.GetFileName(image.Path)} {width}x{height}]");
    public void SameLine() { }
    public void Spacing() => Show("");
    public bool BeginChild(string id, float width, float height) => true;
    public void EndChild() { }
    public void CloseScreen() => Closing = true;
    public bool Selectable(string text, bool selected) => Show($"{(selected ? "(*)" : "( )")} {text}", text);
    public bool Button(string text, float width = 0f, float height = 0f) => Show($"[{text}]", text);

    public bool Slider(string text, ref float v, float min, float max)
    {
        v = text == label ? Math.Clamp(float.Parse(value!), min, max) : v;
        return Show($"{text}: {v} ({min} to {max})", text);
    }

    public bool InputText(string text, ref string v, int maxLength)
    {
        v = text == label ? string.Concat(value!.Take(maxLength)) : v;
        return Show($"{text}: {v}", text);
    }

    public bool Combo(string text, ref int v, string[] items)
    {
        var i = text == label ? Array.IndexOf(items, value) : -1;
        v = i < 0 ? v : i;
        return Show($"{text}: {items[v]}", text) && i >= 0;
    }
}

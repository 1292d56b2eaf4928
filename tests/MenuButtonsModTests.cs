/*
 * Drives the mod's OnLoad against the Kiln stubs and checks what it prints. Console output is
 * redirected to one writer, so every assertion reads text. The constructor resets the static Ui
 * state, so registrations from one test don't leak into the next. Load returns everything printed
 * so far. Frame clears that buffer first, so it returns only one frame's output.
 */
using Kiln;
using Xunit;

namespace MenuButtons.Tests;

public sealed class MenuButtonsModTests
{
    private readonly StringWriter _out = new();

    public MenuButtonsModTests()
    {
        Ui.Reset();
        Ui.Available = true;
        Console.SetOut(_out);
    }

    private string Load(string? directory = null)
    {
        new MenuButtonsMod { Context = new(new(directory ?? AppContext.BaseDirectory)) }.OnLoad();
        // Clicking the first main-menu entry opens the mod's screen, so later frames draw it.
        Ui.Menus.Main.FirstOrDefault()?.Click();
        return _out.ToString();
    }

    private string Frame(string? label = null, string? value = null, float scale = 1f)
    {
        _out.GetStringBuilder().Clear();
        Ui.Frame(new(scale, label, value));
        return _out.ToString();
    }

    private static void Go(string kind, CraftingScreen? crafting = null) =>
        Ui.Screens.Go(new(kind, "Crafting", HudScreen.Inventory, "en", 0, crafting));

    [Fact]
    public void WithoutOverlayNothingIsRegistered()
    {
        Ui.Available = false;
        Assert.Contains("no overlay here", Load());
        Assert.Empty(KeyBindings.All);
    }

    [Fact]
    public void MenuEntriesOpenTheScreen()
    {
        Assert.Matches("main menu entry added, pause menu entry added(.|\n)*screen opened", Load());
        Assert.Contains("screen closed", Frame("Close"));
        Ui.Menus.Pause[0].Click();
        Assert.Contains("== Kiln sample", Frame());
    }

    [Fact]
    public void F7TogglesTheScreen()
    {
        Load();
        KeyBindings.Press("F7");
        // Load already opened the screen, so this press closes it again. With no crafting screen
        // set, the frame prints nothing.
        Assert.Empty(Frame());
    }

    [Fact]
    public void GameScreenChangesAreLoggedAndTheNewestEightListed()
    {
        Load();
        Go("Bench", new(true, 0xabc, 0x12));
        // Only Go's first change carries a crafting part, so only that line shows station,
        // workshop and recipe.
        Assert.Contains("MainMenu -> Bench (Crafting / Inventory, station, workshop 0x00000abc, recipe 0x00000012)", _out.ToString());
        for (var i = 0; i < 8; i++)
            Go($"S{i}");
        var frame = Frame();
        // The frame reads 1 because Go keeps the old frame count of 0 and Ui.Frame adds one before
        // drawing.
        Assert.Contains("S7: Crafting / Inventory, language en, frame 1\n  Bench -> S0", frame);
        // Splitting on nine pieces means eight arrows. So of the nine changes, only the newest
        // eight are listed, and the first change, MainMenu -> Bench, is dropped.
        Assert.Equal(9, frame.Split(" -> ").Length);
    }

    [Fact]
    public void CraftingPanelShowsAndLogsTheRecipe()
    {
        Load();
        Go("Bench", new(true, 0xabc, 0x12));
        Assert.Contains("[Log this recipe]\nmenubuttons: recipe 0x00000012 at workshop 0x00000abc (station)", Frame("Log this recipe"));
        Go("Bench", new(false, 0, 0));
        // A crafting screen away from a station with recipe 0 shows the player's own workshop and
        // no recipe.
        Assert.EndsWith("own crafting\n  Workshop: the player's own\nNo recipe selected\n", Frame());
    }

    [Fact]
    public void RecipeListsHoldTheHandRecipes()
    {
        Assert.Contains("subcategory added, tab added; screens on", Load());
        Assert.Equal([3647579549u, 600408661u, 1498713992u, 573557460u], Ui.Crafting.Lists.SelectMany(l => l.Recipes));
    }

    [Fact]
    public void SampleScreenWidgets()
    {
        var note = new string('x', 64);
        Load();
        Assert.Contains("(660x560) ==\n[kiln-mark.png 72x72]", Frame("Revelwood", scale: 1.5f));
        // The typed 2 is clamped by Slider to the maximum of 1.
        Assert.Contains("Volume: 1 (0 to 1)", Frame("Volume", "2"));
        // The note is 65 characters, but the input keeps only the first 64. So the toast at the
        // end shows the 64 x's without the y.
        Assert.Contains("look Kiln look", Frame("Note", note + "y") + Frame("Look", "Kiln look"));
        // Clicking the counter button once turns its label from "Clicked 0x" to "Clicked 1x".
        Frame("Clicked 0x");
        Assert.Contains($"[Clicked 1x]\n[Toast]\ntoast (Positive, 4s): Revelwood: {note}\n", Frame("Toast"));
    }

    [Fact]
    public void NoMarkWhereTheFileIsMissing()
    {
        // The temp folder is expected to hold no mark file, so the image is left out of the
        // screen.
        Load(Path.GetTempPath());
        Assert.DoesNotContain("[kiln-mark", Frame());
    }
}

/*
 * Loads the mod with the app's own folder as its directory and prints the menu entries, key
 * bindings and recipe lists it registered. It then reads space-separated commands from standard
 * input until end of input, and each command ends with one frame. Passing --server turns the
 * overlay off, so the program stops right after loading.
 */
#:project ../src/MenuButtons.csproj
// Plays the game's part: loads the mod, then draws a frame after each command (see the README).
using Kiln;

Ui.Available = !args.Contains("--server");
new MenuButtons.MenuButtonsMod { Context = new(new(AppContext.BaseDirectory)) }.OnLoad();
if (!Ui.Available)
    return;
Ui.Menus.Main.Concat(Ui.Menus.Pause).ToList().ForEach(e => Console.WriteLine($"menu entry {e.Label}, order {e.Order}"));
KeyBindings.All.ForEach(b => Console.WriteLine($"key {b.Key}: {b.Id}, {b.Description}"));
Ui.Crafting.Lists.ForEach(l => Console.WriteLine($"{l.Label}: {string.Join(' ', l.Recipes.Select(r => $"0x{r:x8}"))}"));

var scale = 1f;
// ReadLine gives null at end of input, which fails the pattern and ends the loop.
while (Console.ReadLine()?.Split(' ') is { } w)
{
    var rest = string.Join(' ', w[1..]);
    if (w[0] is "main" or "pause")
        (w[0] == "main" ? Ui.Menus.Main : Ui.Menus.Pause)[0].Click();
    if (w[0] == "key")
        KeyBindings.Press(rest);
    if (w[0] == "scale")
        scale = float.Parse(rest);
    // "screen Bench Crafting inventory en station abc 12" also gives a crafting screen at a
    // station, with workshop 0xabc and recipe 0x12. With seven words or fewer, the screen has no
    // crafting part.
    if (w[0] == "screen")
        Ui.Screens.Go(new(w[1], w[2], Enum.Parse<HudScreen>(w[3], true), w[4], 0,
            w.Length > 7 ? new(w[5] == "station", Convert.ToUInt32(w[6], 16), Convert.ToUInt32(w[7], 16)) : null));
    // For "set Note hello world", the frame gets the label Note and the value "hello world". For
    // "click Log this recipe", it gets only the label.
    Ui.Frame(w[0] == "click" ? new(scale, rest) : w[0] == "set" ? new(scale, w[1], string.Join(' ', w[2..])) : new(scale));
}

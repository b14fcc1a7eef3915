using System.Windows.Input;

namespace PhotoSpeedy.Util;

public static class KeyboardExtensions
{
    /// <summary>
    /// No modifier key is held on the keyboard now.
    /// </summary>
    public static bool NoModifiers() => Keyboard.Modifiers == ModifierKeys.None;

    public static bool NoModifiers(this KeyEventArgs e) => e.KeyboardDevice.Modifiers == ModifierKeys.None;

    /// <summary>
    /// These modifier keys are held, and no other.
    /// </summary>
    public static bool PressedExactly(this KeyEventArgs e, params ModifierKeys[] modifierKeys)
        => e.KeyboardDevice.Modifiers == modifierKeys.Aggregate(ModifierKeys.None, (all, key) => all | key);
}

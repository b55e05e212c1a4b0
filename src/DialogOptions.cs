/// <summary>
/// How the host shows a dialog that it opens by name: the model the dialog reads and writes (its owner), the
/// window it is placed over, and its window flags.
/// </summary>
internal sealed class DialogOptions
{
    private DialogOptions()
    {
    }

    internal object Owner { get; private set; }

    internal object Parent { get; private set; }

    internal bool Resizable { get; private set; }

    internal bool ShowHelp { get; private set; }

    internal bool ShowInTaskbar { get; private set; }

    internal bool Modal { get; private set; }

    internal static DialogOptions Create(object owner, object parent, bool resizable, bool showHelp, bool showInTaskbar, bool modal)
    {
        return new DialogOptions { Owner = owner, Parent = parent, Resizable = resizable, ShowHelp = showHelp, ShowInTaskbar = showInTaskbar, Modal = modal };
    }
}

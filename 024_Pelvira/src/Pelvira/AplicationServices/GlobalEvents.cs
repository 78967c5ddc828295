/*
 * Holds the application's static events, which the engine raises through the internal Fire
 * methods. Each Fire method builds its args object and hands it to Raise, which calls the
 * subscribed handlers with a null sender. It also contains the constructors of the partial args
 * classes used here. Document events keep an empty string for a missing save path, and
 * SelChangedEventArgs owns a native id array that its finalizer releases.
 */
using System;
using Pelvira.DatabaseServices;

namespace Pelvira.AplicationServices
{
  /// <summary>
  /// The events of the application: documents, commands, objects, selection, parameters. The
  /// engine raises them through the Fire methods.
  /// </summary>
  public static partial class GlobalEvents
  {
    /// <summary>
    /// Handlers of all these events get null as the sender, because the class is static; the args
    /// carry the whole payload.
    /// </summary>
    public static event EventHandler<DocumentEventArgs> DocumentOpened;
    public static event EventHandler<DocumentEventArgs> CloseDocument;
    public static event EventHandler<DocumentEventArgs> ActivateDocument;
    public static event EventHandler<DocumentEventArgs> ActivateSheet;
    public static event EventHandler<DocumentEventArgs> DeactivateDocument;
    public static event EventHandler<DocumentEventArgs> SaveDocument;
    public static event EventHandler<DocumentEventArgs> DocumentSaved;
    public static event EventHandler<StringEventArgs> DocumentClosed;
    public static event EventHandler<StringEventArgs> CommandStart;
    public static event EventHandler<StringEventArgs> CommandEnded;
    public static event EventHandler<StringEventArgs> ResolvePath;
    public static event EventHandler<ObjectEventArgs> PreselectObject;
    public static event EventHandler<ObjectEventArgs> ObjectAppended;
    public static event EventHandler<ObjectEventArgs> ObjectChanged;
    public static event EventHandler<ObjectEventArgs> ObjectErased;
    public static event EventHandler<SelChangedEventArgs> SelectionChanged;
    public static event EventHandler<ParamEventArgs> ParamChanged;
    public static event EventHandler<ChangesEventsArgs> ChangesCompleted;
    public static event EventHandler<EventArgs> Regenerate;
    public static event EventHandler<EventArgs> Undo;
    public static event EventHandler<EventArgs> Redo;
    public static event EventHandler<EventArgs> UpdateAll;
    public static event EventHandler<EditObjectArgs> EditObject;
    public static event EventHandler<EditObjectsArgs> EditObjects;
    public static event EventHandler<CustomEventEventArgs> CustomEvent;
    /// <summary>A view's camera changed (008's attachments redraw their axes).</summary>
    public static event EventHandler<ViewCameraChangedArgs> ViewCameraChanged;

    /// <summary>
    /// Passing the event field as an argument reads it once, so the null check and the call use the
    /// same delegate even if a handler unsubscribes meanwhile.
    /// </summary>
    private static void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
    {
      // With no subscriber nothing is called; the caller has still built the args, so a
      // SelChangedEventArgs's native array waits for its finalizer.
      if (handler != null)
        handler(null, args);
    }

    /// <summary>
    /// Document events not tied to a save pass a null path, which the DocumentEventArgs constructor
    /// turns into an empty string.
    /// </summary>
    internal static void FireDocumentOpened(McDocument document) { Raise(DocumentOpened, new DocumentEventArgs(document, null)); }
    internal static void FireCloseDocument(McDocument document) { Raise(CloseDocument, new DocumentEventArgs(document, null)); }
    internal static void FireActivateDocument(McDocument document) { Raise(ActivateDocument, new DocumentEventArgs(document, null)); }
    internal static void FireActivateSheet(McDocument document) { Raise(ActivateSheet, new DocumentEventArgs(document, null)); }
    internal static void FireDeactivateDocument(McDocument document) { Raise(DeactivateDocument, new DocumentEventArgs(document, null)); }
    /// <summary>
    /// Only the two save events carry a path, passed through unchanged.
    /// </summary>
    internal static void FireSaveDocument(McDocument document, string path) { Raise(SaveDocument, new DocumentEventArgs(document, path)); }
    internal static void FireDocumentSaved(McDocument document, string path) { Raise(DocumentSaved, new DocumentEventArgs(document, path)); }
    internal static void FireDocumentClosed(string path) { Raise(DocumentClosed, new StringEventArgs(path)); }
    internal static void FireCommandStart(string command) { Raise(CommandStart, new StringEventArgs(command)); }
    internal static void FireCommandEnded(string command) { Raise(CommandEnded, new StringEventArgs(command)); }
    internal static void FireResolvePath(string path) { Raise(ResolvePath, new StringEventArgs(path)); }
    internal static void FirePreselectObject(McObjectId id) { Raise(PreselectObject, new ObjectEventArgs(id)); }
    internal static void FireObjectAppended(McObjectId id) { Raise(ObjectAppended, new ObjectEventArgs(id)); }
    internal static void FireObjectChanged(McObjectId id) { Raise(ObjectChanged, new ObjectEventArgs(id)); }
    internal static void FireObjectErased(McObjectId id) { Raise(ObjectErased, new ObjectEventArgs(id)); }
    internal static void FireSelectionChanged(McObjectId[] selection) { Raise(SelectionChanged, new SelChangedEventArgs(selection)); }
    internal static void FireParamChanged(McDocument document, int id, object value) { Raise(ParamChanged, new ParamEventArgs(document, id, value)); }
    internal static void FireRegenerate() { Raise(Regenerate, EventArgs.Empty); }
    internal static void FireUndo() { Raise(Undo, EventArgs.Empty); }
    internal static void FireRedo() { Raise(Redo, EventArgs.Empty); }
    internal static void FireUpdateAll() { Raise(UpdateAll, EventArgs.Empty); }
    /// <summary>
    /// The caller's own args instance goes to the handlers, so after this returns the caller can
    /// read the EditComplete that a handler set.
    /// </summary>
    internal static void FireEditObject(EditObjectArgs args) { Raise(EditObject, args); }
    internal static void FireEditObjects(EditObjectsArgs args) { Raise(EditObjects, args); }
    /// <summary>The handlers of the host's custom events, each told on its own (NativeHost.BuildProjectBar).</summary>
    internal static Delegate[] CustomEventHandlers { get { return CustomEvent == null ? new Delegate[0] : CustomEvent.GetInvocationList(); } }
    /// <summary>
    /// The view's native pointer is passed to the args as an IMcsNativeView pointer; the args do
    /// not take a copy of the view object.
    /// </summary>
    internal static unsafe void FireViewCameraChanged(NativeView view) { Raise(ViewCameraChanged, new ViewCameraChangedArgs((IMcsNativeView*)(void*)view.GetIntPtr())); }
  }

  public sealed partial class DocumentEventArgs
  {
    internal DocumentEventArgs(McDocument document, string savePath)
    {
      m_doc = document;
      // Handlers can compare the path without a null check: null becomes string.Empty.
      m_savePath = savePath ?? string.Empty;
    }
  }

  public sealed partial class ParamEventArgs
  {
    internal ParamEventArgs(McDocument document, int id, object value)
    {
      m_doc = document;
      m_idParam = id;
      // The string form is built with the invariant culture, so id -5 is always "-5", whatever
      // minus sign the current culture would use.
      m_sidParam = id.ToString(System.Globalization.CultureInfo.InvariantCulture);
      m_param = value;
    }
  }

  public sealed partial class StringEventArgs
  {
    internal StringEventArgs(string value)
    {
      m_str = value;
    }
  }

  public sealed partial class SelChangedEventArgs
  {
    internal unsafe SelChangedEventArgs(McObjectId[] selection)
    {
      // A native id array is created from the managed selection; these args own it until
      // finalization.
      m_pIds = Pelvira.Engine.NativeObjects.New<mcsWorkIDArray>(selection);
    }

    /// <summary>
    /// The array is released only when the garbage collector finalizes the args, so it stays valid
    /// as long as any handler keeps a reference to them.
    /// </summary>
    unsafe ~SelChangedEventArgs()
    {
      Pelvira.Engine.NativeObjects.Release(m_pIds);
    }
  }

  public sealed partial class ObjectEventArgs
  {
    internal ObjectEventArgs(McObjectId id)
    {
      m_id = id;
    }
  }
}

/*
 * Holds the managed side of entity extensions together with an expression parser and a calculator
 * built on it. McEntityExtension keeps property wrappers that initProps fills from a native entity
 * and resetProps drops; that reset runs on both the dispose and finalize paths, ahead of the base
 * McObject disposal. McParser owns a native ParserProvider and exposes three events.
 * McParserCalculator creates one McParser lazily and forwards its events with itself as sender. It
 * also shifts each reported position so it refers to the caller's expression rather than the
 * wrapped script. The event argument classes carry names, values and positions between these
 * types.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;

using Pelvira.Geometry;
using Pelvira.DatabaseServices;

namespace Pelvira.Objects
{
  /// <summary>
  /// <para> Supports the extended entity functionalities (the extension dictionary, the dictionary of properties).</para>
  /// <para> Permits to bind the entity to McEntityExtension..</para>
  /// </summary>
  [Serializable()]
  public partial class McEntityExtension : McObject, ISerializable, IMcStreamSerializable
  {
    /// <summary>
    /// Set by initProps from the native entity; null before that and after resetProps.
    /// </summary>
    [NonSerialized] internal McPropertySource _mpExtProps;
    /// <summary>
    /// resetProps sets this to null together with _mpExtProps.
    /// </summary>
    [NonSerialized] internal McProperties _mObjectProps;
    /// <summary>
    /// Both version numbers are set to 1 by the static constructor.
    /// </summary>
    private static int _MajorVersion;
    private static int _MinorVersion;

    public override hresult read(McStream stream)
    {
      // The engine reads the extension (see its write).
      return ReadExtension(stream);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool SupportMcStreamSerialization()
    {
      return true;
    }

    /// <summary>
    /// The finalize and dispose paths do the same thing: they only drop the managed property
    /// references through resetProps.
    /// </summary>
    private void FinalizeProps()
    {
      resetProps();
    }

    private void DisposeProps()
    {
      resetProps();
    }

    /// <summary>
    /// Bind
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Bind(McEntity pNetEntBindTo)
    {
      // Binds with Module1.GUID_NULL as the class id; the Guid overload passes its value through
      // Module1.rco to the same bind.
      return bind(pNetEntBindTo, Module1.GUID_NULL);
    }

    /// <summary>
    /// Bind
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Bind(McEntity pNetEntBindTo, Guid extObjClass)
    {
      return bind(pNetEntBindTo, Module1.rco(extObjClass));
    }

    /// <summary>
    /// Drops both property wrappers; initProps calls this first, so rebuilding never keeps the
    /// previous wrappers.
    /// </summary>
    internal void resetProps()
    {
      _mObjectProps = null;
      _mpExtProps = null;
    }

    internal unsafe void initProps(IMcEntity* pEntPropsFrom)
    {
      resetProps();
      // Allocates the native block with Module1.usk; a null result skips construction and leaves
      // props null.
      McEntExtProps* block = (McEntExtProps*)Module1.usk(80ul);
      // built turns true once construction has returned or been skipped, so the finally below acts
      // only when Module1.rgk threw.
      bool built = false;
      McEntExtProps* props;
      try
      {
        if (block != null)
        {
          props = Module1.rgk(block, pEntPropsFrom, 1);
          built = true;
        }
        else
        {
          props = null;
          built = true;
        }
      }
      finally
      {
        if (!built)
        {
          // Passes the unfinished block and Module1.uvh to ___CxxCallUnwindDelDtor before the
          // exception propagates.
          Module1.___CxxCallUnwindDelDtor((delegate*<void*, void>)(&Module1.uvh), block);
        }
      }
      // Wraps props even when it is null, so _mpExtProps is non-null after every initProps that
      // returns normally.
      _mpExtProps = new McPropertySource((IMcPropertySource*)props);
    }

    [HandleProcessCorruptedStateExceptions]
    /// <summary>
    /// dispose
    /// </summary>
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // The return inside try still runs the finally, so base.Dispose(true) follows DisposeProps
      // and happens even if resetting the props throws.
      if (disposing)
      {
        try
        {
          DisposeProps();
          return;
        }
        finally
        {
          base.Dispose(true);
        }
      }
      // Finalizer path: the same reset, then base.Dispose(false) in a finally.
      try
      {
        FinalizeProps();
      }
      finally
      {
        base.Dispose(false);
      }
    }

    /// <summary>
    /// Runs once, before the type is first used.
    /// </summary>
    static McEntityExtension()
    {
      _MinorVersion = 1;
      _MajorVersion = 1;
    }
  }
}

namespace Pelvira.Objects
{
  /// <summary>
  /// Carries a variable name, value and qualifier; only VariableValue is settable, so a handler can
  /// replace it.
  /// </summary>
  public class ParserVariableFoundEventArgs : EventArgs
  {
    private string m_variableName;

    private object m_variableValue;

    private string m_variableQualifier;

    public ParserVariableFoundEventArgs(string variableName, object variableValue, string variableQualifier)
    {
      m_variableName = variableName;
      m_variableValue = variableValue;
      m_variableQualifier = variableQualifier;
    }

    public string VariableName
    {
      get
      {
        return m_variableName;
      }
    }

    public object VariableValue
    {
      get
      {
        return m_variableValue;
      }
      set
      {
        m_variableValue = value;
      }
    }

    public string VariableQualifier
    {
      get
      {
        return m_variableQualifier;
      }
    }
  }

  /// <summary>
  /// VariableValue starts null; a handler fills it in, and McParserCalculator copies it back to the
  /// original arguments. Position is measured in the text the parser ran, which is why
  /// McParserCalculator shifts it.
  /// </summary>
  public class ParserVariableNotFoundEventArgs : EventArgs
  {
    private string m_variableName;

    private object m_variableValue;

    private int m_iPosition;

    public ParserVariableNotFoundEventArgs(string variableName, int position)
    {
      m_variableName = variableName;
      m_variableValue = null;
      m_iPosition = position;
    }

    public string VariableName
    {
      get
      {
        return m_variableName;
      }
    }

    public object VariableValue
    {
      get
      {
        return m_variableValue;
      }
      set
      {
        m_variableValue = value;
      }
    }

    public int Position
    {
      get
      {
        return m_iPosition;
      }
    }
  }

  public class ParserSyntaxErrorEventArgs : EventArgs
  {
    private string m_errorMessage;

    private int m_iPosition;

    public ParserSyntaxErrorEventArgs(string errorMessage, int position)
    {
      m_errorMessage = errorMessage;
      m_iPosition = position;
    }

    public string ErrorMessage
    {
      get
      {
        return m_errorMessage;
      }
    }

    public int Position
    {
      get
      {
        return m_iPosition;
      }
    }
  }

  public partial class McParser : IDisposable
  {
    /// <summary>
    /// Native provider owned by this parser; TearDown deletes it and nulls the field, so a second
    /// teardown does nothing.
    /// </summary>
    private unsafe ParserProvider* m_pParserProvider;

    /// <summary>
    /// Internal so the code raising these events can read the combined delegate directly; it is
    /// null while nobody is subscribed.
    /// </summary>
    internal EventHandler<ParserVariableFoundEventArgs> m_pVariableFoundDelegate;

    internal EventHandler<ParserVariableNotFoundEventArgs> m_pVariableNotFoundDelegate;

    internal EventHandler<ParserSyntaxErrorEventArgs> m_pSyntaxErrorDelegate;

    public event EventHandler<ParserVariableFoundEventArgs> VariableFound
    {
      // Delegate.Combine with a null side returns the other side, so the first subscription just
      // stores value. Delegate.Remove of a handler not in the list leaves the delegate unchanged.
      add
      {
        m_pVariableFoundDelegate = (EventHandler<ParserVariableFoundEventArgs>)Delegate.Combine(m_pVariableFoundDelegate, value);
      }
      remove
      {
        m_pVariableFoundDelegate = (EventHandler<ParserVariableFoundEventArgs>)Delegate.Remove(m_pVariableFoundDelegate, value);
      }
    }

    public event EventHandler<ParserVariableNotFoundEventArgs> VariableNotFound
    {
      add
      {
        m_pVariableNotFoundDelegate = (EventHandler<ParserVariableNotFoundEventArgs>)Delegate.Combine(m_pVariableNotFoundDelegate, value);
      }
      remove
      {
        m_pVariableNotFoundDelegate = (EventHandler<ParserVariableNotFoundEventArgs>)Delegate.Remove(m_pVariableNotFoundDelegate, value);
      }
    }

    public event EventHandler<ParserSyntaxErrorEventArgs> SyntaxError
    {
      add
      {
        m_pSyntaxErrorDelegate = (EventHandler<ParserSyntaxErrorEventArgs>)Delegate.Combine(m_pSyntaxErrorDelegate, value);
      }
      remove
      {
        m_pSyntaxErrorDelegate = (EventHandler<ParserSyntaxErrorEventArgs>)Delegate.Remove(m_pSyntaxErrorDelegate, value);
      }
    }

    private unsafe void TearDown()
    {
      ParserProvider* pParserProvider = m_pParserProvider;
      if (null != pParserProvider)
      {
        Module1.DeleteParserProvider(pParserProvider, 1u);
        m_pParserProvider = null;
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    /// <summary>
    /// get value of string variable
    /// </summary>
    public bool GetStringVariableValue(string variableName, out string value)
    {
      // GetType() == typeof(string) is the same test as is string, since string is sealed. A null
      // or non-string value sets value to string.Empty, not null, and returns false.
      object variableValue = GetVariableValue(variableName);
      if (variableValue != null && variableValue.GetType() == typeof(string))
      {
        value = (string)variableValue;
        return true;
      }
      value = string.Empty;
      return false;
    }

    [HandleProcessCorruptedStateExceptions]
    /// <summary>
    /// dispose handler
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
    {
      // Both paths run TearDown, the disposing one through Destroy, so the native provider is
      // deleted either way.
      if (a)
      {
        Destroy();
        return;
      }
      TearDown();
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    private void Destroy()
    {
      TearDown();
    }
  }

  public class McParserCalculator : IDisposable
  {
    /// <summary>
    /// Created on first use of Parser and disposed by TearDown; a later use of Parser builds a
    /// fresh McParser.
    /// </summary>
    private McParser m_parser;

    /// <summary>
    /// Subscribers of this calculator; the OnParser_ handlers raise them with this calculator as
    /// sender.
    /// </summary>
    private EventHandler<ParserVariableFoundEventArgs> m_pVariableFoundDelegate;

    private EventHandler<ParserVariableNotFoundEventArgs> m_pVariableNotFoundDelegate;

    private EventHandler<ParserSyntaxErrorEventArgs> m_pSyntaxErrorDelegate;

    public event EventHandler<ParserVariableFoundEventArgs> VariableFound
    {
      add
      {
        m_pVariableFoundDelegate = (EventHandler<ParserVariableFoundEventArgs>)Delegate.Combine(m_pVariableFoundDelegate, value);
      }
      remove
      {
        m_pVariableFoundDelegate = (EventHandler<ParserVariableFoundEventArgs>)Delegate.Remove(m_pVariableFoundDelegate, value);
      }
    }

    public event EventHandler<ParserVariableNotFoundEventArgs> VariableNotFound
    {
      add
      {
        m_pVariableNotFoundDelegate = (EventHandler<ParserVariableNotFoundEventArgs>)Delegate.Combine(m_pVariableNotFoundDelegate, value);
      }
      remove
      {
        m_pVariableNotFoundDelegate = (EventHandler<ParserVariableNotFoundEventArgs>)Delegate.Remove(m_pVariableNotFoundDelegate, value);
      }
    }

    public event EventHandler<ParserSyntaxErrorEventArgs> SyntaxError
    {
      add
      {
        m_pSyntaxErrorDelegate = (EventHandler<ParserSyntaxErrorEventArgs>)Delegate.Combine(m_pSyntaxErrorDelegate, value);
      }
      remove
      {
        m_pSyntaxErrorDelegate = (EventHandler<ParserSyntaxErrorEventArgs>)Delegate.Remove(m_pSyntaxErrorDelegate, value);
      }
    }

    /// <summary>
    /// Nothing to free here, so Dispose(false) has no effect; the parser is released only on the
    /// disposing path.
    /// </summary>
    private void ReleaseUnmanaged()
    {
    }

    private void TearDown()
    {
      McParser parser = m_parser;
      if (parser != null)
      {
        ((IDisposable)parser).Dispose();
        m_parser = null;
      }
    }

    private McParser Parser
    {
      get
      {
        // Handlers are attached once, when the parser is created, so every later call routes
        // events to this calculator.
        if (m_parser == null)
        {
          m_parser = new McParser();
          m_parser.VariableFound += OnParser_VariableFound;
          m_parser.VariableNotFound += OnParser_VariableNotFound;
          m_parser.SyntaxError += OnParser_SyntaxError;
        }
        return m_parser;
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    /// <summary>
    /// Calculates the specified expression.
    /// </summary>
    /// <param name="expression">The expression.</param>
    /// <param name="result">The result.</param>
    public bool Calculate(string expression, out double result)
    {
      // result stays 0.0 for null or empty input and for a failed script; empty input returns
      // before the parser is created.
      result = 0.0;
      if (string.IsNullOrEmpty(expression))
      {
        return false;
      }
      // The handlers below subtract the length of this same prefix text, so change both together.
      string resultName = "expressionresult";
      // Example: expression 2*pi becomes the script expressionresult = 2*pi, with a 19-character
      // prefix before the user's text.
      string script = resultName + " = " + expression;
      McParser parser = Parser;
      // Rewritten on every call, so pi and e hold the Math constants here even if SetVariableValue
      // set them otherwise.
      parser.SetVariableValue("pi", System.Math.PI);
      parser.SetVariableValue("e", System.Math.E);
      // True only when the script runs and the result variable reads back as a real.
      if (parser.ExecuteScript(script) && parser.GetRealVariableValue(resultName, out result))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Each accessor goes through Parser, so any of them may create the parser on first use.
    /// </summary>
    public object GetVariableValue(string variableName)
    {
      return Parser.GetVariableValue(variableName);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetPointVariableValue(string variableName, out Point3d value)
    {
      return Parser.GetPointVariableValue(variableName, out value);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetRealVariableValue(string variableName, out double value)
    {
      return Parser.GetRealVariableValue(variableName, out value);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetStringVariableValue(string variableName, out string value)
    {
      return Parser.GetStringVariableValue(variableName, out value);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetVectorVariableValue(string variableName, out Vector3d value)
    {
      return Parser.GetVectorVariableValue(variableName, out value);
    }

    public void SetVariableValue(string variableName, object value)
    {
      Parser.SetVariableValue(variableName, value);
    }

    private void OnParser_VariableFound(object sender, ParserVariableFoundEventArgs e)
    {
      if (m_pVariableFoundDelegate != null)
      {
        m_pVariableFoundDelegate(this, e);
      }
    }

    /// <summary>
    /// Position example: with x reported at 24 in expressionresult = 2*pi+x, the subscriber gets 24
    /// - 19 = 5, the offset of x within 2*pi+x.
    /// </summary>
    private void OnParser_VariableNotFound(object sender, ParserVariableNotFoundEventArgs e)
    {
      if (m_pVariableNotFoundDelegate != null)
      {
        string value = "expressionresult = ";
        ParserVariableNotFoundEventArgs parserVariableNotFoundEventArgs = new ParserVariableNotFoundEventArgs(e.VariableName, e.Position - value.Length);
        m_pVariableNotFoundDelegate(this, parserVariableNotFoundEventArgs);
        // Copies the subscriber's value back so the parser sees it; with no subscriber, e is left
        // unchanged.
        e.VariableValue = parserVariableNotFoundEventArgs.VariableValue;
      }
    }

    private void OnParser_SyntaxError(object sender, ParserSyntaxErrorEventArgs e)
    {
      if (m_pSyntaxErrorDelegate != null)
      {
        string value = "expressionresult = ";
        // Same prefix shift as for missing variables; nothing is copied back, since these
        // arguments have no settable member.
        ParserSyntaxErrorEventArgs parserSyntaxErrorEventArgs = new ParserSyntaxErrorEventArgs(e.ErrorMessage, e.Position - value.Length);
        m_pSyntaxErrorDelegate(this, parserSyntaxErrorEventArgs);
      }
    }

    [HandleProcessCorruptedStateExceptions]
    /// <summary>
    /// dispose handler
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool a)
    {
      // TearDown disposes the wrapped McParser and nulls it; the non-disposing path calls the
      // empty ReleaseUnmanaged.
      if (a)
      {
        TearDown();
        return;
      }
      ReleaseUnmanaged();
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}

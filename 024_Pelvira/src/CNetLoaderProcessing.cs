using System;
using System.Collections.Generic;
using System.Reflection;
using Pelvira.Engine;
using Pelvira.Runtime;

/// <summary>
/// Loading and processing of plug-in assemblies: extension applications and their commands.
/// </summary>
internal sealed partial class CNetLoader {
  private const int E_FAIL = unchecked((int)0x80004005);

  /// <summary>
  /// Loads a .Net dll and processes it; an assembly that the domain already holds raises no load
  /// event, so it is processed here as well.
  /// </summary>
  public int LoadDLL(string sPath, out Assembly ppNewAssm) {
    ppNewAssm = null;
    try {
      ppNewAssm = Assembly.LoadFrom(sPath);
    }
    catch (Exception e) {
      NativeHost.WriteMessage("Cannot load " + sPath + ": " + e.Message);
      return E_FAIL;
    }
    return ProcessAssembly(ppNewAssm);
  }

  /// <summary>
  /// Our assemblies are this one and those built against it.
  /// </summary>
  public bool isOurAssembly(Assembly pAssm) {
    if (pAssm == excecutingAssm) {
      return true;
    }
    if (pAssm.IsDynamic) {
      return false;
    }
    foreach (AssemblyName refName in pAssm.GetReferencedAssemblies()) {
      if (string.Equals(refName.Name, excecutingAssmName.Name, StringComparison.OrdinalIgnoreCase)) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Initialises the extension applications of an assembly once and registers its commands.
  /// </summary>
  public int ProcessAssembly(Assembly pAssm) {
    if (m_pAssemblies.Contains(pAssm)) {
      return 0;
    }
    m_pAssemblies.Add(pAssm);
    Type[] types;
    try {
      types = pAssm.GetTypes();
    }
    catch (ReflectionTypeLoadException e) {
      // Types that cannot load here (WPF under Mono) are skipped; the others are processed.
      types = e.Types;
    }
    List<Type> commandClasses = new List<Type>();
    foreach (CommandClassAttribute attr in pAssm.GetCustomAttributes(typeof(CommandClassAttribute), false)) {
      commandClasses.Add(attr.Type);
    }
    // The classes an assembly names come first; commands are found in all its classes (McKM
    // names KMCommands, whose commands KmMain registers, and holds its [CommandMethod]s elsewhere).
    // The classes of objects are known by their class ids before any application starts.
    foreach (Type type in types) {
      if (type != null && LoadFailure(type) == null && type.IsDefined(typeof(McImplementationAttribute), false)) {
        Pelvira.DatabaseServices.McObjectManager.RegisterImplementation(type);
      }
    }
    int result = 0;
    foreach (Type type in types) {
      if (type == null) {
        continue;
      }
      string failure = LoadFailure(type);
      if (failure != null) {
        // an extension application that cannot be set up here says why, as one that fails to start
        if (Array.IndexOf(type.GetInterfaces(), typeof(IExtensionApplication)) >= 0) {
          NativeHost.WriteMessage(type.FullName + ": " + failure);
          result = E_FAIL;
        }
        continue;
      }
      if (type.IsClass && !type.IsAbstract && typeof(IExtensionApplication).IsAssignableFrom(type)) {
        try {
          IExtensionApplication app = (IExtensionApplication)Activator.CreateInstance(type);
          m_pExtApps.Add(app);
          app.Initialize();
          IUIExtensionApplication uiApp = app as IUIExtensionApplication;
          if (uiApp != null) {
            uiApp.InitializeUI();
          }
        }
        catch (Exception e) {
          NativeHost.WriteMessage(type.FullName + ": " + (e.InnerException ?? e).Message);
          result = E_FAIL;
        }
      }
      if (!commandClasses.Contains(type) && (type.IsDefined(typeof(ContainsCommandsAttribute), false) || DeclaresCommands(type))) {
        commandClasses.Add(type);
      }
    }
    foreach (Type type in commandClasses) {
      try {
        RegisterCommands(type);
      }
      catch (Exception e) {
        // A class whose methods name types that cannot load here keeps its commands out; the
        // other classes still register theirs (one not marked [ContainsCommands] is left out
        // silently).
        if (!type.IsDefined(typeof(ContainsCommandsAttribute), false))
          continue;
        NativeHost.WriteMessage(type.FullName + ": " + e.Message);
        result = E_FAIL;
      }
    }
    return result;
  }

  /// <summary>
  /// Why a class cannot be set up here; null when it can: under Mono a class whose base classes or
  /// fields name WPF types fails when first asked about them (even when GetTypes listed it), and it
  /// is skipped.
  /// </summary>
  private static string LoadFailure(Type type) {
    try {
      typeof(IExtensionApplication).IsAssignableFrom(type);
      return null;
    }
    catch (TypeLoadException e) {
      return e.Message;
    }
  }

  private const BindingFlags CommandMethods = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly;

  /// <summary>Whether a class has command methods; false for one whose methods name types that cannot load here (WPF under Mono).</summary>
  private static bool DeclaresCommands(Type type) {
    // Commands are methods of classes. Interfaces are not asked: under Mono, listing the methods
    // of an interface whose generic methods are constrained to WPF types brings the runtime down.
    if (!type.IsClass) {
      return false;
    }
    try {
      return Array.Exists(type.GetMethods(CommandMethods), m => m.IsDefined(typeof(CommandMethodAttribute), false));
    }
    catch (Exception) {
      return false;
    }
  }

  private void RegisterCommands(Type type) {
    object instance = null;
    foreach (MethodInfo method in type.GetMethods(CommandMethods)) {
      foreach (CommandMethodAttribute attr in method.GetCustomAttributes(typeof(CommandMethodAttribute), false)) {
        MethodInfo target = method;
        Action execute = delegate {
          // An instance command runs on one object of its class, made at its first run.
          if (!target.IsStatic && instance == null) {
            instance = Activator.CreateInstance(type, true);
          }
          // A command method with one parameter takes the command's arguments (a list of
          // strings); the command line here gives none, so the list is empty. A CommandFlags
          // parameter (019's IfcView3D) gets the command's flags; another parameter (008's
          // MakeAsmFromObj takes a switch) is off.
          ParameterInfo[] parameters = target.GetParameters();
          Type parameter = parameters.Length == 1 ? parameters[0].ParameterType : null;
          object[] arguments = parameter == null ? null : new object[] { parameter == typeof(CommandFlags) ? attr.Flags : parameter == typeof(bool) ? false : new List<string>() };
          target.Invoke(target.IsStatic ? null : instance, arguments);
        };
        m_Commands.Add(NativeHost.AddCommand(attr.GlobalName, attr.Flags, execute, null));
      }
    }
  }
};

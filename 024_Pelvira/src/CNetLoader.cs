/*
 * Tracks loaded assemblies, extension applications and command entries for the current application
 * domain, and hooks that domain's assembly-resolve and assembly-load events. Attach subscribes
 * Module1.qzh and Module1.OnAssemblyLoad and records the executing assembly's folder as domain
 * data. Deattach terminates the extension applications, empties all three lists and unsubscribes.
 * Attach must run before Deattach, because Deattach removes the delegate instances that Attach
 * stored in fields.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Pelvira.Runtime;

internal sealed partial class CNetLoader {
  public CNetLoader() {
    m_pAssemblies = new List<Assembly>();
    m_pExtApps = new List<IExtensionApplication>();
    m_Commands = new List<IntPtr>();
  }

  public void Attach() {
    m_pResolveHadler = new ResolveEventHandler(Module1.qzh);
    m_pOnAssemblyLoadHandler = new AssemblyLoadEventHandler(Module1.OnAssemblyLoad);
    AppDomain pDomain = AppDomain.CurrentDomain;
    pDomain.AssemblyResolve += m_pResolveHadler;
    pDomain.AssemblyLoad += m_pOnAssemblyLoadHandler;
    // First value wins: an existing MCS_MAIN_ASSEMBLY_PATH is kept, so a second Attach does not
    // overwrite it.
    if ((pDomain.GetData("MCS_MAIN_ASSEMBLY_PATH")) == null) {
      pDomain.SetData("MCS_MAIN_ASSEMBLY_PATH", System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
    }
  }

  public void Deattach() {
    int nIndex = 0;
    if (0 < m_pExtApps.Count) {
      do {
        // Extensions are terminated in the order they were added. Count is reread on each pass, so
        // an entry appended during Terminate is also terminated.
        m_pExtApps[nIndex].Terminate();
        ++nIndex;
      } while (nIndex < m_pExtApps.Count);
    }
    m_pExtApps.Clear();
    nIndex = 0;
    if (0 < m_Commands.Count) {
      do {
        IDisposable pDisp = (object)m_Commands[nIndex] as IDisposable;
        if (pDisp != null) {
          pDisp.Dispose();
        }
        ++nIndex;
      } while (nIndex < m_Commands.Count);
    }
    m_Commands.Clear();
    m_pAssemblies.Clear();
    AppDomain pDomain = AppDomain.CurrentDomain;
    pDomain.AssemblyResolve -= m_pResolveHadler;
    pDomain.ResourceResolve -= m_pResolveHadler;
    pDomain.AssemblyLoad -= m_pOnAssemblyLoadHandler;
  }

  public int LoadDLL(string sPath) {
    Assembly ppNewAssm = null;
    // The loaded assembly is discarded, and only the status code from the two-argument overload is
    // returned.
    return LoadDLL(sPath, out ppNewAssm);
  }

  public int ProcessSelf() {
    return ProcessAssembly(excecutingAssm);
  }

  public List<Assembly> m_pAssemblies;

  private static Assembly excecutingAssm = Assembly.GetExecutingAssembly();

  private static AssemblyName excecutingAssmName = excecutingAssm.GetName();

  public List<IExtensionApplication> m_pExtApps;

  public List<IntPtr> m_Commands;

  public ResolveEventHandler m_pResolveHadler;

  public AssemblyLoadEventHandler m_pOnAssemblyLoadHandler;
};

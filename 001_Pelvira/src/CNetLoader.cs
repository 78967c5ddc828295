using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using Pelvira;
using Pelvira.Runtime;

/// <summary>
/// Класс, содержащий методы для управления загрузкой сборок (DLL)
/// </summary>
internal sealed partial class CNetLoader
{
    static Assembly _executingAsm = Assembly.GetExecutingAssembly();
    static AssemblyName _executingAsmName = _executingAsm.GetName();
    //  Применяется для обнаружения FullPath к сборкам, нужным .Net-пространству приложения
    public List<Assembly> m_pAssemblies;
    // Список загруженных приложений
    public List<IExtensionApplication> m_pExtApps;

    public ResolveEventHandler       m_pResolveHadler;
    public AssemblyLoadEventHandler  m_pOnAssemblyLoadHandler;

    /// <summary>
    /// Конструктор
    /// </summary>
    public CNetLoader()
    {
        m_pAssemblies  = new List<Assembly>();
        m_pExtApps     = new List<IExtensionApplication>();
    }

    /// <summary>
    /// Подключение к обработчикам событий AppDomain-а.
    /// </summary>
    public void Attach()
    {
        // The handler delegates are kept in fields so Deattach can unsubscribe the same instances.
        m_pResolveHadler            = new ResolveEventHandler(Module1.aom);
        m_pOnAssemblyLoadHandler    = new AssemblyLoadEventHandler(Module1.OnAssemblyLoad);
        
        AppDomain domain = AppDomain.CurrentDomain;
        domain.AssemblyResolve += m_pResolveHadler;
        domain.AssemblyLoad    += m_pOnAssemblyLoadHandler;
        // The main path is set only by the first loader in the domain; later ones keep the stored
        // value.
        if (domain.GetData("MCS_MAIN_ASSEMBLY_PATH") == null)
        {
            AssemblyManaging.MainPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            domain.SetData("MCS_MAIN_ASSEMBLY_PATH", AssemblyManaging.MainPath);
        }
    }
    /// <summary>
    /// Отключение.
    /// </summary>
    public void Deattach()
    {
        // Extension applications are terminated in load order before the handlers are removed.
        for (int i = 0; i < m_pExtApps.Count; ++i)
            m_pExtApps[i].Terminate();
        m_pExtApps.Clear();
        m_pAssemblies.Clear();
        AppDomain domain    = AppDomain.CurrentDomain;
        domain.AssemblyResolve -= m_pResolveHadler;
        // This removes from ResourceResolve a handler that Attach added only to AssemblyResolve;
        // removing an absent handler does nothing.
        domain.ResourceResolve -= m_pResolveHadler;
        domain.AssemblyLoad    -= m_pOnAssemblyLoadHandler;
    }

    /// <summary>
    /// Load a .Net dll.
    /// </summary>
    /// <param name="sPath">String path to the .Net dll.</param>
    public int LoadDLL(string sPath)
    {
        Assembly asm = null;
        // Overload for callers that do not need the loaded assembly.
        return LoadDLL(sPath, out asm);
    }
    public int ProcessSelf()
    {
        int iRet = 0;
        // Processes the executing assembly itself the same way as a loaded extension.
        iRet = ProcessAssembly(_executingAsm);
        return iRet;
    }

}

using System;
using System.IO;
using System.Reflection;

/// <summary>
/// The plug-in loader's domain handlers: assembly loads and assembly resolution.
/// </summary>
internal partial class Module1
{
internal static void OnAssemblyLoad(object sender, System.AssemblyLoadEventArgs e)
{
    System.Reflection.Assembly v = e.LoadedAssembly;
    // Only assemblies that the loader recognises get processed. Every other assembly load passes
    // through untouched.
    if (Pelvira.AssemblyManaging.gpNetLoader.isOurAssembly(v))
    {
        Pelvira.AssemblyManaging.gpNetLoader.ProcessAssembly(v);
    }
}

/// <summary>
/// Resolves an assembly that a plug-in needs: one already loaded under that name, else a file of
/// that name beside a loaded plug-in or in the main assembly's folder.
/// </summary>
internal static Assembly qzh(object sender, ResolveEventArgs args)
{
    AssemblyName name = new AssemblyName(args.Name);
    foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
    {
        if (AssemblyName.ReferenceMatchesDefinition(name, loaded.GetName()))
        {
            return loaded;
        }
    }
    global::CNetLoader loader = Pelvira.AssemblyManaging.gpNetLoader;
    System.Collections.Generic.List<string> folders = new System.Collections.Generic.List<string>();
    foreach (Assembly plugin in loader.m_pAssemblies)
    {
        if (!plugin.IsDynamic && plugin.Location != "")
        {
            folders.Add(Path.GetDirectoryName(plugin.Location));
        }
    }
    folders.Add((string)AppDomain.CurrentDomain.GetData("MCS_MAIN_ASSEMBLY_PATH"));
    foreach (string folder in folders)
    {
        string path = folder == null ? null : Path.Combine(folder, name.Name + ".dll");
        if (path != null && File.Exists(path))
        {
            return Assembly.LoadFrom(path);
        }
    }
    return null;
}
}

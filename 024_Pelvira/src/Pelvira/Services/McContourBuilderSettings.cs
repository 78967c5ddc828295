using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Services
{
  // How 008 sets a contour builder up before it builds: its flags, the build methods offered with
  // their descriptions, the classes of objects that it does not pick, the snaps and the plane it
  // works in. The console host's builder (stubs/Engine/Mc3dContourBuilder.cs) asks for the points on
  // the command line; the methods and classes offered change nothing there, so they are not kept.
  public partial class McContourBuilder
  {
    public ContourBuildFlag Flags { get; private set; }

    public void InitFlags(ContourBuildFlag flags)
    {
      Flags = flags;
    }

    /// <summary>The build methods offered, with the description of each.</summary>
    public void SetEnabledBuildModes(IEnumerable<ContourBuildMethod> methods, IEnumerable<string> descriptions)
    {
    }

    /// <summary>The classes of the objects that are not picked.</summary>
    public void SetExcludedCLSIDs(IEnumerable<Guid> classIds)
    {
    }

    public InputJig.OsnapOverrideMode SnapOverrideMode { get; set; }

    /// <summary>The plane that the contour is built in.</summary>
    public Plane3d WorkPlane { get; set; }
  }
}

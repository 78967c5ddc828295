/*
 * Plain data holder with a host group id, host view id, spec flag, position string and list of
 * object ids.
 */
using Pelvira;
using System;
using System.Collections.Generic;

namespace McKM
{
  public class AddRfBarsToProjectTask
  {
    public Guid m_hostGroupId;
    public McObjectId m_hostViewId;
    public bool m_bUseInSpec;
    public string m_sPartPosition;
    public List<McObjectId> m_rfBarInstances = new List<McObjectId>();
  }
}

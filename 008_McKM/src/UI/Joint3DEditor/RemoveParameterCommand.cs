/*
 * Removes one or more parameters from the joint shown by a Joint3DViewModel. The command parameter
 * may be a single parameter name or a collection that mixes names and Joint3DParameterViewModel
 * rows. CanExecute and Execute turn each entry into a name the same way and skip rows flagged
 * IsNew. CanExecute checks the names against the live KmJoint3dInstance, while Execute passes them
 * to Joint3DService without that lookup.
 */
using System.Collections;
using System.Collections.Generic;
using Pelvira.Wpf.ViewModels.Commands;

namespace McKM.UI.Joint3DEditor
{
    internal class RemoveParameterCommand : MenuCommand
    {
        /// <summary>
        /// Joint view model whose JointId identifies the joint. A null owner disables the command
        /// and makes Execute a no-op.
        /// </summary>
        private Joint3DViewModel _owner;

        public RemoveParameterCommand(Joint3DViewModel owner)
            : base("RemoveProperty")
        {
            _owner = owner;
            Header = Resources.CmdName_RemoveParameter;
            Description = Resources.CmdName_RemoveParameter;
            CommonImageIdentifier = 365;
        }

        public override bool CanExecute(object parameter)
        {
            if (_owner != null)
            {
                // If no KmJoint3dInstance is found for the id, the command stays disabled.
                var jointInstance = _owner.JointId.GetObjectOfType<KmJoint3dInstance>();
                if (jointInstance != null)
                {
                    // The string test must come before the IEnumerable test, because a string is
                    // itself IEnumerable. Otherwise it would be walked character by character and
                    // yield no names.
                    if (parameter is string)
                    {
                        return jointInstance.Parameters.Contains((string)parameter);
                    }
                    else if (parameter is IEnumerable)
                    {
                        // The command is enabled as soon as any one entry names an existing
                        // parameter. For example, a selection of one new row and one saved row
                        // returns true on the saved row.
                        foreach (var paramItem in (IEnumerable)parameter)
                        {
                            string s = null;
                            if (paramItem is string)
                            {
                                s = (string)paramItem;
                            }
                            else if (paramItem is Joint3DParameterViewModel)
                            {
                                var item = (Joint3DParameterViewModel)paramItem;
                                // Rows still marked IsNew leave s null, so they never count as
                                // removable.
                                if (!item.IsNew)
                                {
                                    s = item.Name;
                                }
                            }

                            if (jointInstance.Parameters.Contains(s))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        public override void Execute(object parameter)
        {
            if (_owner != null)
            {
                if (parameter is string)
                {
                    Joint3DService.RemoveParameter(_owner.JointId, (string)parameter);
                }
                else if (parameter is IEnumerable)
                {
                    // Names are gathered first so that a multi-selection reaches
                    // Joint3DService.RemoveParameters in one call. Null or empty names, including
                    // those of IsNew rows, are dropped, and a selection where every entry is
                    // skipped makes no call.
                    var parName = new List<string>();
                    foreach (var paramItem in (IEnumerable)parameter)
                    {
                        string s = null;
                        if (paramItem is string)
                        {
                            s = (string)paramItem;
                        }
                        else if (paramItem is Joint3DParameterViewModel)
                        {
                            var item = (Joint3DParameterViewModel)paramItem;
                            if (!item.IsNew)
                            {
                                s = item.Name;
                            }
                        }
                        if (!string.IsNullOrEmpty(s))
                        {
                            parName.Add(s);
                        }
                    }
                    if (parName.Count > 0)
                    {
                        Joint3DService.RemoveParameters(_owner.JointId, parName);
                    }
                }
            }
        }
    }
}

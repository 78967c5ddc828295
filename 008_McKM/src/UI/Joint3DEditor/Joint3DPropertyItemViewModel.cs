/*
 * A property-grid item that adds an optional script gated by CanHaveScript. When scripts are not
 * allowed, the stored text is hidden rather than cleared. InitFrom copies both values from another
 * item of this type.
 */
using Pelvira.Wpf.ViewModels;

namespace McKM.UI.Joint3DEditor
{
    internal class Joint3DPropertyItemViewModel : PropertyItemViewModel
    {
        #region Properties

        private bool _canHaveScript;

        public bool CanHaveScript
        {
            get { return _canHaveScript; }
            set
            {
                if (_canHaveScript != value)
                {
                    _canHaveScript = value;
                    NotifyPropertyChanged("CanHaveScript");
                    NotifyPropertyChanged("HasScript");
                    NotifyPropertyChanged("Script");
                }
            }
        }

        public bool HasScript
        {
            get { return string.IsNullOrEmpty(Script) ? false : true; }
        }

        private string _script;

        public string Script
        {
            // While CanHaveScript is false this reads null, so HasScript is false too. The setter
            // still stores text but notifies only when scripts are allowed, so the CanHaveScript
            // setter re-raises Script and HasScript.
            get { return CanHaveScript ? _script : null; }
            set
            {
                if (_script != value)
                {
                    _script = value;
                    if (CanHaveScript)
                        NotifyPropertyChanged("Script");
                }
            }
        }

        #endregion

        public override bool InitFrom(object source)
        {
            if (!base.InitFrom(source))
                return false;

            if (source is Joint3DPropertyItemViewModel)
            {
                var sourceThis = (Joint3DPropertyItemViewModel)source;
                // CanHaveScript is copied first so the Script setter notifies under the new flag.
                // A source that disallows scripts reads null here, which clears the stored text.
                CanHaveScript = sourceThis.CanHaveScript;
                Script = sourceThis.Script;
            }

            return true;
        }

    }
}

/*
 * Shows a storey object's absolute level: for each storey level, that level's elevation plus the
 * object's in-storey offset, formatted with the solution's separator. For example, levels at 3000
 * and 6000 with an offset of 500 give the values 3500 and 6500. The property is editable only when
 * the storey has exactly one level. An entered value is parsed and stored back as an offset from
 * that level.
 */
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    using System;
    using System.Linq;
    
    using Persistance;
    using Standards;

    class StoreyObjectLevelProperty : ArchNodeMcDynamicProperty<StoreyObjectNode>
    {
        private readonly LevelFormatter _levelFormatter;

        public StoreyObjectLevelProperty(StoreyObjectNode storeyObject, LevelFormatter levelFormatter) 
            : base(storeyObject, "Level", Resources.StoreyObjectLevelProperty_DisplayName, typeof(string))
        {
            _levelFormatter = levelFormatter;
        }

        public override bool IsReadOnly
        {
            get
            {
                using (var tr = RepositoryTransaction.BeginWith(Owner, TransactionTypes.Read))
                {
                    // Zero or several levels, or a transaction that cannot begin, leave the
                    // property read-only.
                    if ((tr != null) && ( Owner.Storey.GetLevels().Count() == 1 ) )
                        return false;
                }
                return true;
            }
        }

        public override object GetValue()
        {
            // Without a formatter there is no text to show, so the result is null.
            if (_levelFormatter == null)
                return null;

            using (var tr = RepositoryTransaction.BeginWith(Owner, TransactionTypes.Read))
            {
                if (tr != null)
                {
                    double elevation = Owner.InStoreyLevel;
                    double[] values = Owner.Storey.GetLevels().Select(l => l.Elevation + elevation).ToArray();

                    string lblSeparator = Owner.Solution.Options.LevelsStringSeparator;
                    return _levelFormatter.Format(values, lblSeparator);
                }
            }
            return null;
        }

        public override bool SetValue(object value)
        {
            if( _levelFormatter == null )
                return false;

            var strVal = value as string;
            if( strVal == null )
                return false;

            double val;
            // Input the formatter cannot parse is rejected before any transaction is opened.
            if( !_levelFormatter.TryParse(strVal, out val) )
                return false;

            using (var tr = RepositoryTransaction.BeginWith(Owner, TransactionTypes.ReadWrite))
            {
                if (tr != null)
                {
                    // SingleOrDefault gives null for a storey with no levels, so the method
                    // returns false. It throws if there is more than one level, which is the case
                    // IsReadOnly reports as read-only.
                    var level = Owner.Storey.GetLevels().SingleOrDefault();
                    if (level == null)
                        return false;
                    // Stores the offset, not the absolute value. For example, 3500 entered against
                    // a level at 3000 gives an InStoreyLevel of 500.
                    Owner.InStoreyLevel = val - level.Elevation;
                    return true;
                }
            }
            return false;
        }
    }
}

/*
 * Shows and edits a product's elevation as text produced by a level formatter. The shown value
 * adds the product's in-storey level to each storey elevation. Editing is allowed only when the
 * storey has exactly one level, and a parsed elevation is stored as an offset from that level.
 */
using System.Linq;
using Pelvira.Architecture.ComponentModel;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using Pelvira.Geometry;

namespace Pelvira.Architecture.Models {
    internal class ProductLevelProperty : ArchNodeMcDynamicProperty<ProductNodeBase> {
        readonly LevelFormatter _levelFormatter;

        public ProductLevelProperty(ProductNodeBase product, LevelFormatter levelFormatter)
            : base(product, "Level", Resources.ProductLevelProperty_DisplayName, typeof(string)) {
            _levelFormatter = levelFormatter;
        }

        public override bool IsReadOnly {
            get {
                using (var tr = NodeStorageTransaction.BeginWith(Owner, TransactionTypes.Read)) {
                    if (tr != null) {
                        var storey = Owner.Storey;
                        var levelsCount = storey.GetLevelsCount();
                        // A storey with zero or several levels is read-only, matching SetValue,
                        // which needs a single parent level.
                        return levelsCount != 1;
                    }
                }
                return true;
            }
        }

        public override object GetValue() {
            if (_levelFormatter == null) {
                return null;
            }
            using (var tr = NodeStorageTransaction.BeginWith(Owner, TransactionTypes.Read)) {
                if (tr != null) {
                    var productLevel = Owner.InStoreyLevel;
                    var levels = Owner.Storey.Elevations;
                    for (var i = 0; i < levels.Count; i++) {
                        // For example, with elevations 0 and 3000 and an in-storey level of 500,
                        // the formatter receives 500 and 3500, joined with ";".
                        levels[i] += productLevel;
                    }
                    var stringValue = _levelFormatter.Format(levels, ";");
                    return stringValue;
                }
            }
            return null;
        }

        public override bool SetValue(object value) {
            if (_levelFormatter == null) {
                return false;
            }
            var stringValue = value as string;
            if (stringValue == null) {
                return false;
            }
            double levels;
            // Unparseable text is rejected before any transaction is opened.
            if (!_levelFormatter.TryParse(stringValue, out levels)) {
                return false;
            }
            using (var tr = NodeStorageTransaction.BeginWith(Owner, TransactionTypes.ReadWrite)) {
                if (tr != null) {
                    var parentLevel = Owner.Storey.GetLevels().SingleOrDefault();
                    if (parentLevel == null) {
                        return false;
                    }
                    // The stored value is relative: with a parent elevation of 3000, entering 3600
                    // stores 600.
                    Owner.InStoreyLevel = levels - parentLevel.Elevation;
                    return true;
                }
            }
            return false;
        }
    }
}

using System;
using Pelvira;
using Pelvira.DatabaseServices;

namespace Renlelia.DataSources
{
    /// <summary>
    /// The objects selected in the active drawing when the data source is made: a record for each,
    /// with its id and its class.
    /// </summary>
    [Serializable]
    public class SelectionSetDataSource : SimpleDataSource
    {
        public SelectionSetDataSource()
        {
            var selection = McObjectManager.SelectionSet.CurrentSelection;
            Reset(selection.Count, 2);
            for (int i = 0; i < selection.Count; i++)
            {
                McObject obj = selection[i].GetObject();
                Records[i].Items[0].BackValue = selection[i].ToString();
                Records[i].Items[1].BackValue = obj == null ? "" : obj.GetType().Name;
            }
        }
    }
}

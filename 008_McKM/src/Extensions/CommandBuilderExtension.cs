/*
 * Adds menu entries to an input jig's command builder with one Add call per entry. Each call
 * passes the id, display name and name, and the builder is returned so calls chain up to Complete.
 */
using McKM.ConsoleUI;
using Pelvira;
using Pelvira.DatabaseServices;
using System;
using System.Collections.Generic;

namespace McKM.Extensions
{
    public static class CommandBuilderExtension
    {
        public static InputJig.CommandBuilder AddMenuItem(this InputJig.CommandBuilder builder, IMenuItemInfo itemInfo)
        {
            // A null entry throws ArgumentNullException. Inside AddMenuItems this happens
            // mid-loop, after the earlier entries were already added.
            if (itemInfo == null)
            {
                throw new ArgumentNullException(Util.GetNameOf(() => itemInfo));
            }

            return builder.Add(itemInfo.CommandId, itemInfo.DisplayName, itemInfo.Name);
        }

        public static InputJig.CommandBuilder AddMenuItems(this InputJig.CommandBuilder builder, IEnumerable<IMenuItemInfo> items)
        {
            if (items == null)
            {
                // A null sequence throws before anything is added.
                throw new ArgumentNullException(Util.GetNameOf(() => items));
            }

            foreach (var item in items)
            {
                builder.AddMenuItem(item);
            }

            return builder;
        }
    }
}

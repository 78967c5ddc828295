/*
 * Contract that resolves the native owner window handle for a given control object.
 */
using System;

namespace Pelvira.Architecture.ViewModels
{
    interface IOwnerWindowProvider
    {
        IntPtr GetOwnerWindow(object control);
    }
}

/*
 * Returns shared images by key from McImageService.GetCommonImage. Each image is cached behind a
 * weak reference, so repeated requests reuse an image that is still alive, while the garbage
 * collector may reclaim images no one holds. A reclaimed or missing entry is simply reloaded on
 * the next request.
 */
using System;
using System.Collections.Generic;
using Pelvira.AplicationServices;
using Pelvira.Wpf.Media;

namespace Pelvira.Architecture.Tools
{
    internal class CachingMcImageProvider
    {
        public System.Windows.Media.ImageSource Provide(McContext.Images imageKey)
        {
            return Provide(imageKey, false);
        }

        public System.Windows.Media.ImageSource Provide(McContext.Images imageKey, bool bDisabledImage)
        {
            System.Windows.Media.ImageSource result = null;
            WeakReference weakReference;
            // A hit can still yield null when the target has been collected. That case falls
            // through to a reload.
            if (_imageMap.TryGetValue(imageKey, out weakReference))
            {
                result = weakReference.Target as System.Windows.Media.ImageSource;
            }

            if (result == null)
            {
                result = McImageService.GetCommonImage((int)imageKey);
                if (result != null)
                {
                    // An existing WeakReference is retargeted rather than replaced. A null image
                    // from the service is never cached, so the next call asks the service again.
                    if (weakReference == null)
                    {
                        _imageMap[imageKey] = new WeakReference(result);
                    }
                    else
                    {
                        weakReference.Target = result;
                    }
                }
            }

            return result;
        }

        private Dictionary<McContext.Images, WeakReference> _imageMap = new Dictionary<McContext.Images, WeakReference>();

    }
}

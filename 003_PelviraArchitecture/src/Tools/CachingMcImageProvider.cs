using System;
using System.Collections.Generic;
using System.Windows.Media;

using Pelvira.Wpf.Media;
using Pelvira.AplicationServices;

namespace Pelvira.Architecture.Tools
{
    /// <summary>
    /// Класс для загрузки изображений с использованием кэша
    /// </summary>
    class CachingMcImageProvider
    {
        /// <summary>
        /// Вызов механизма кэширования изображений, предоставляемой SDK
        /// </summary>
        /// <param name="imageKey"></param>
        /// <returns></returns>
        public ImageSource Provide(McContext.Images imageKey)
        {
            return Provide(imageKey, false);
        }

        /// <summary>
        /// The cache is keyed only by imageKey; bDisabledImage is not passed to the load and does
        /// not affect the key.
        /// </summary>
        public ImageSource Provide(McContext.Images imageKey, bool bDisabledImage)
        {
            ImageSource imageSource = null;
            WeakReference weakImageSource;
            // The weak reference may remain after its image was collected, which leaves Target
            // null.
            if (_imageMap.TryGetValue(imageKey, out weakImageSource))
                imageSource = weakImageSource.Target as ImageSource;

            if (imageSource == null)
            {
                // Если сборщик мусора удалил изображение, то
                // загрузим его заново и заменим в словаре
                imageSource = McImageService.GetCommonImage((int)imageKey);
                if (imageSource != null)
                {
                    // An existing dead weak reference is reused instead of replacing the
                    // dictionary entry.
                    if (weakImageSource == null)
                        _imageMap[imageKey] = new WeakReference(imageSource);
                    else
                        weakImageSource.Target = imageSource;
                }
            }

            // Can return null when the service finds no image; null results are not cached.
            return imageSource;
        }

        // Словарь, хранящий слабые ссылки на загруженные изображения, тем самым
        // позволяя сборщику мусора освобождать память
        private Dictionary<McContext.Images, WeakReference> _imageMap = new Dictionary<McContext.Images, WeakReference>();
    }
}

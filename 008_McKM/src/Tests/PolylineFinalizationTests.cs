using Pelvira.Geometry;
using System;
using System.Diagnostics;
using System.Linq;

namespace McKM.Tests
{
    public class PolylineFinalizationTests
    {
        /// <summary>
        /// Подобная ошибка возникает при сборке выделенной DLL с оптимизацией
        /// </summary>
        public static void PolylineGarbageCollectionInOptimizedAssembly()
        {
            // Two equal polylines are built so a segment kept from each can be traced before and
            // after a forced collection.
            var pline = new Polyline3d(new[] { Point3d.Origin, new Point3d(10, 10, 0) });
            var pline2 = new Polyline3d(new[] { Point3d.Origin, new Point3d(10, 10, 0) });

            Curve3d segment = pline.Segments.First();
            Curve3d segment2 = pline2.Segments.First();

            Trace.WriteLine(segment.Type);
            Trace.WriteLine(segment2.Type);

            // Forcing collection and finalization makes any finalizer that frees native data run
            // before the second reads.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            Trace.WriteLine(segment.Type);
            Trace.WriteLine(segment2.Type);

            // The polyline is used after the reads, so it stays reachable until here and its
            // segment is read while it is alive.
            pline.GetType();
        }

        /// <summary>
        /// Невозможно воспроизвести при отладке или сборке без оптимизации
        /// </summary>
        public static void Polyline3dFinalizationTest()
        {
            // The polyline that owns this segment is local to the helper, so nothing keeps it
            // reachable after the helper returns.
            var segment = GetPlineOwnedSegment();
            // This standalone segment is traced alongside for comparison.
            var segment2 = new LineSeg3d(Point3d.Origin, new Point3d(10, 10, 0));

            // Finalizers run here, including the one for the unreachable polyline.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            Trace.WriteLine(segment2.Type);
            Trace.WriteLine(segment.Type);
        }

        private static LineSeg3d GetPlineOwnedSegment()
        {
            // Здесь временный объект пилайн создается внутри функции
            var pline = new Polyline3d(new[] { Point3d.Origin, new Point3d(10, 10, 0) });

            // Сегмент убирается в мусор
            return pline.Segments.First() as LineSeg3d;

            // Затем мы выходим из функции,
            // и пилайн выходит за пределы видимости
        }
    }
}

// Stand-in for the part of the Clipper polygon library that src/ClipperLib lacks (IntPoint and the
// Clipper class), handing the clipping on to the Clipper2 package.
using System.Collections.Generic;
using System.Linq;
using C2 = Clipper2Lib;

namespace ClipperLib
{
    public struct IntPoint
    {
        public long X, Y;

        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }
    }

    public class Clipper
    {
        readonly C2.Paths64 subjects = new C2.Paths64();
        readonly C2.Paths64 clips = new C2.Paths64();

        public bool AddPolygon(List<IntPoint> polygon, PolyType polyType)
        {
            (polyType == PolyType.ptSubject ? subjects : clips).Add(new C2.Path64(polygon.Select(p => new C2.Point64(p.X, p.Y))));
            return true;
        }

        public bool AddPolygons(List<List<IntPoint>> polygons, PolyType polyType)
        {
            polygons.ForEach(p => AddPolygon(p, polyType));
            return true;
        }

        /// <summary>Clipper2 has one fill rule for both sets; the subject's is used.</summary>
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            var engine = new C2.Clipper64();
            engine.AddSubject(subjects);
            engine.AddClip(clips);
            var result = new C2.Paths64();
            // Clipper2 numbers its clip types from NoClip, one before ctIntersection; the fill rules match.
            bool done = engine.Execute((C2.ClipType)((int)clipType + 1), (C2.FillRule)(int)subjFillType, result);
            solution.Clear();
            solution.AddRange(result.Select(path => path.Select(p => new IntPoint(p.X, p.Y)).ToList()));
            return done;
        }
    }
}

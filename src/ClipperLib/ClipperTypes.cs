/*
 * Declares the option and flag types for polygon clipping: the boolean operation, the fill rule,
 * the offset join style and whether a path is a subject or a clip.
 */
using System;
using System.Collections.Generic;

namespace ClipperLib {
    public enum ClipType {
        ctIntersection = 0,
        ctUnion = 1,
        ctDifference = 2,
        ctXor = 3,
    }

    internal enum Direction {
        dRightToLeft = 0,
        dLeftToRight = 1,
    }

    [Flags]
    internal enum EdgeSide {
        /// <summary>
        /// esBoth is esLeft | esRight (1 | 2 = 3), so either side can be tested with a bitwise and.
        /// </summary>
        esNeither = 0,
        esLeft = 1,
        esRight = 2,
        esBoth = 3,
    }

    public struct ExPolygon {
        public List<IntPoint> outer;
        public List<List<IntPoint>> holes;
    }

    public enum JoinType {
        jtSquare = 0,
        jtRound = 1,
        jtMiter = 2,
    }

    public enum PolyFillType {
        pftEvenOdd = 0,
        pftNonZero = 1,
        pftPositive = 2,
        pftNegative = 3,
    }

    public enum PolyType {
        ptSubject = 0,
        ptClip = 1,
    }

    [Flags]
    internal enum Protects {
        ipNone = 0,
        ipLeft = 1,
        ipRight = 2,
        ipBoth = 3,
    }
}

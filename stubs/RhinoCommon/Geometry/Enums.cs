// Stand-in for RhinoCommon: the geometry enums, ObjectType and RhinoMath.UnsetValue
using System;

namespace Rhino
{
    public static class RhinoMath
    {
        public const double UnsetValue = -1.23432101234321e+308;
    }
}

namespace Rhino.DocObjects
{
    [Flags]
    public enum ObjectType : uint
    {
        None = 0,
        Point = 1,
        Curve = 4,
        Surface = 8,
        Brep = 16,
        Mesh = 32,
        PolysrfFilter = 0x200000,
        Extrusion = 0x40000000
    }
}

namespace Rhino.Geometry
{
    /// <summary>
    /// These values differ from RhinoCommon, where Clockwise is -1 and CounterClockwise is 1.
    /// </summary>
    public enum CurveOrientation
    {
        Undefined,
        Clockwise,
        CounterClockwise
    }

    public enum PointContainment
    {
        Inside,
        Outside,
        Coincident
    }

    public enum BrepSolidOrientation
    {
        None,
        Inward,
        Outward
    }

    public enum CurveOffsetCornerStyle
    {
        None,
        Sharp
    }

    public enum CurveEnd
    {
        Start,
        End,
        Both
    }
}

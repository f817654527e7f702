/*
 * Translates between Rhino geometry and Well-Known Text by pattern matching. A polyline is written
 * out as a POLYGON string. POLYHEDRALSURFACE Z, MULTILINESTRING, MULTIPOLYGON, POLYGON and POINT
 * text are read back in the same way: isolate the body after the type prefix, capture each
 * innermost parenthesised coordinate list, then split it on commas and spaces into Point3d values.
 * The optional z flag decides both which prefix must match and whether a third number is read.
 * Without it, Z is 0.
 */
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UDTools.Helpers
{
    public class WKT
    {

        /// <summary>
        /// Converts a polyline to a Well-Known-Text string representation
        /// </summary>
        /// <param name="pl">The polyline to convert to WKT POLYGON</param>
        public static string FromPolyline(Polyline pl)
        {
            // Each vertex becomes "X Y" and Z is dropped. No closing point is added, so only a
            // polyline whose last point repeats its first gives a closed ring. Numbers are
            // formatted with the current culture.
            var wktPoints = pl.ToArray().AsQueryable().Select(pt => string.Format("{0} {1}", pt.X, pt.Y));
            return string.Format("POLYGON(({0}))", string.Join(", ", wktPoints));
        }

        public static Brep PolyhedralSurfaceZToBrep(string wkt)
        {
            // Group 2 is everything between "POLYHEDRALSURFACE Z (" and the final ")", so it still
            // holds each face's own parentheses. Without a match the group is empty and no faces
            // are produced.
            var faceString = new Regex(@"(POLYHEDRALSURFACE Z \()([\(\)\d\.\,\-\s\(]*\))(\))").Match(wkt).Groups[2].ToString();
            // Each match captures the inside of one innermost pair of parentheses, which is one
            // face ring such as "0 0 0, 1 0 0, 1 1 0, 0 0 0".
            var faces = new Regex(@"\(([\d\.\,\s\-]*)\)").Matches(faceString).Cast<Match>().Select(m => m.Groups[1].ToString());

            var crvs = new List<Curve>();

            foreach (var polygon in faces)
            {
                var points = new List<Point3d>();
                foreach (var pt in polygon.Replace(")", "").Replace("(", "").Split(','))
                {
                    var ptcomp = pt.Trim().Split(' ');
                    // Every vertex here must carry three numbers. A two-number vertex makes
                    // ptcomp[2] throw.
                    double Z = Convert.ToDouble(ptcomp[2]);

                    var point = new Point3d(Convert.ToDouble(ptcomp[0]), Convert.ToDouble(ptcomp[1]), Z);
                    points.Add(point);
                }
                var crv = new PolylineCurve(points);
                crvs.Add(crv);
            }
            // Rings become planar faces at 0.01 tolerance and are then joined. The first joined
            // brep is returned, or an empty Brep if joining gives null.
            var joinedPlanarBreps = Brep.CreatePlanarBreps(crvs, .01);
            var joinedBreps = Brep.JoinBreps(joinedPlanarBreps, .01);
            if (joinedBreps != null)
            {
                return joinedBreps[0];
            }
            else
            {
                return new Brep();
            }

        }

        /// <summary>
        /// Converts a MULTILINESTRING  of the form
        /// MULTILINESTRING((1668694.9319238253 281179.1090331805,1668694.8571305526 281179.0905316653,1668636.7930093224 280765.2948236335,1668636.8427023583 280764.34232063963,1668636.8337095096 280763.39063399787,1668636.791317995 280761.4961204888,1668636.7742241418 280760.54219422043,1668636.7308103917 280758.64551023013,1668636.7036005596 280757.69411392197,1668636.623080611 280755.7991282379,1668636.5837977512 280754.84558557513,1668636.4866310386 280752.951164409,1668636.4436312839 280751.9999727729,1668636.3338795358 280750.1034228989,1668636.2742686493 280749.15480332787,1668636.203645881 280748.2060656631,1668636.1300993666 280747.25716256663,1668636.0383185078 280746.3080388934,1668635.9347987645 280745.35876921875,1668635.8226041973 280744.4096503865,1668635.7107657192 280743.46044403653,1668635.5881500526 280742.5110247066,1668635.4635694013 280741.5614921028,1668635.3353804135 280740.61184636527,1668635.1023795088 280738.71212755297,1668634.9689567683 280737.7621181121,1668634.687570151 280735.8617545863,1668634.5321588374 280734.9113512325,1668634.22335547 280733.0101514673,1668634.0644991742 280732.05942418587,1668633.7216580918 280730.15765501487,1668633.5441966755 280729.20682656214,1668633.1666538983 280727.3035079484,1668632.9728526143 280726.3525399044,1668632.5622667195 280724.4496705584,1668632.3509080761 280723.4986455,1668631.9022419418 280721.59526259533,1668631.6733818245 280720.6441875158,1668631.1873136356 280718.740389275,1668630.9346973472 280717.7892154661,1668630.395852616 280715.88513383103,1668630.1165467128 280714.93396382967,1668629.5185048508 280713.0284963292,1668629.2097442816 280712.07722931784,1668628.571312463 280710.17155066227,1668628.2409725788 280709.22010245316,1668627.5643221168 280707.31398878174,1668627.2155326938 280706.3623973377,1668626.4983683648 280704.45604808404,1668626.1330842448 280703.50435037843,1668624.5740769596 280699.69225836547,1668623.8116067846 280697.78485992265,1668620.5494519735 280690.1309038563,1668619.7185184194 280688.2221309984,1668618.8020980998 280686.33281643426,1668616.8354411344 280682.54397813004,1668615.7961952775 280680.6491359176,1668611.3709879408 280672.20368632385,1668611.3915845698 280672.20763868917,1668611.5281639069 280671.3477693739,1668611.6730785122 280670.48816638326,1668611.8263538344 280669.6288291843,1668612.1653992685 280667.9101096587,1668612.3528021658 280667.3149459308,1668612.7618925118 280666.12787629317,1668612.9813507849 280665.5332534992,1668613.445171647 280664.3436519061,1668613.6893178073 280663.74902572475,1668614.2002954085 280662.5594244274,1668614.473976097 280661.96480269387,1668615.053608614 280660.7752009506,1668615.3595102476 280660.18057788585,1668615.9826588677 280658.9909760227,1668616.3129431978 280658.39637379375,1668616.997650927 280657.20677163726,1668617.3583830044 280656.61197051774,1668618.1599683866 280655.4223684449,1668618.8436834093 280654.42858204647,1668622.31571825 280649.37610103147,1668622.770033245 280647.7917893935,1668625.7090179154 280654.28037019505,1668626.1537573938 280655.1308145946,1668626.6188967233 280655.9816216839,1668627.5964970556 280657.6838151564,1668628.0979897078 280658.53473883785,1668631.2810740236 280663.93202088327,1668631.8198746287 280664.8796018052,1668632.9660765357 280666.82602386885,1668633.5684507091 280667.7757099657,1668635.385307964 280670.62206852644,1668642.1779322929 280674.84029488376,1668651.1995212743 280684.5532798202,1668656.039069122 280686.40306020915,1668661.4740049075 280689.0680991663,1668666.3552109527 280690.2644526874,1668671.8241228706 280691.3739478168,1668677.90380192 280692.37471798134,1668683.4025954921 280692.5847121871,1668689.2617238492 280692.4818045324,1668696.281356288 280691.78768798615,1668694.9319238253 281179.1090331805))
        /// to a portable format for Rhino, Curve. using a Regex function.
        /// </summary>
        public static List<Curve> MultiLineStringToRhCurveList(string wkt, bool z = false)
        {
            List<Curve> output = new List<Curve>();
            string zString = z ? " Z " : "";

            // With z set, the pattern needs " Z " with spaces on both sides, so "MULTILINESTRING Z
            // ((" matches. Without it, the parenthesis must follow the keyword directly, as in
            // "MULTILINESTRING((".
            var lines = new Regex($@"(MULTILINESTRING{zString}\()([\(\)\d\.\,\-\s\(]*\))(\))")
                .Match(wkt)
                .Groups[2]
                .ToString();
            // This inner pattern also accepts an en dash, besides digits, dots, commas, whitespace
            // and hyphens.
            var linesList = (new Regex(@"\(([\d\.\,\s\-\–]*)\)").Matches(lines).Cast<Match>().Select(m => m.Groups[1].ToString()));

            foreach (var line in linesList)
            {

                var points = new List<Point3d>();
                // Each captured list becomes one PolylineCurve, with its points kept in text
                // order.
                foreach (var pt in line.Replace(")", "").Replace("(", "").Split(','))
                {
                    // Coordinates are trimmed and split on single spaces, so "1 2" gives X 1 and Y
                    // 2. A doubled space inside a pair produces an empty component, which fails to
                    // convert.
                    var ptcomp = pt.Trim().Split(' ');
                    double Z = z ? Convert.ToDouble(ptcomp[2]) : 0;

                    var point = new Point3d(Convert.ToDouble(ptcomp[0]), Convert.ToDouble(ptcomp[1]), Z);
                    points.Add(point);
                }
                var crv = new PolylineCurve(points);
                output.Add(crv);
            }

            return output;
        }

        public static List<Curve> MultiPolygonToRhCurveList(string wkt, bool z = false)
        {
            List<Curve> output = new List<Curve>();
            string zString = z ? " Z " : "";

            var lines = new Regex($@"(MULTIPOLYGON{zString}\()([\(\)\d\.\,\-\s\(]*\))(\))")
                .Match(wkt)
                .Groups[2]
                .ToString();
            // Rings are captured one by one, so the exterior and interior rings of every polygon
            // all return as separate curves. Nothing records which polygon or hole a ring came
            // from.
            var linesList = (new Regex(@"\(([\d\.\,\s\-]*)\)").Matches(lines).Cast<Match>().Select(m => m.Groups[1].ToString()));

            foreach (var line in linesList)
            {

                var points = new List<Point3d>();
                foreach (var pt in line.Replace(")", "").Replace("(", "").Split(','))
                {
                    var ptcomp = pt.Trim().Split(' ');
                    double Z = z ? Convert.ToDouble(ptcomp[2]) : 0;

                    var point = new Point3d(Convert.ToDouble(ptcomp[0]), Convert.ToDouble(ptcomp[1]), Z);
                    points.Add(point);
                }
                var crv = new PolylineCurve(points);
                output.Add(crv);
            }

            return output;
        }

        public static Polyline PolygonToRhPolyline(string wkt, bool z = false)
        {
            string zString = z ? " Z " : "";

            var polygon = new Regex($@"(POLYGON{zString}\()([\(\)\d\.\,\-\s\(]*)(\))")
                .Match(wkt).Groups[2].ToString();

            var points = new List<Point3d>();
            // Group 2 still holds the ring parentheses, for example "(0 0, 1 0, 1 1, 0 0)". Only
            // the text before the first ")" is used, so only the exterior ring is read and any
            // holes are ignored.
            foreach (var pt in polygon.Split(')')[0].Replace("(", "").Split(','))
            {
                var ptcomp = pt.Trim().Split(' ');
                double Z = z ? Convert.ToDouble(ptcomp[2]) : 0;

                var point = new Point3d(Convert.ToDouble(ptcomp[0]), Convert.ToDouble(ptcomp[1]), Z);
                points.Add(point);
            }
            // The repeated closing vertex from the text is kept, so a closed ring stays closed.
            return new Polyline(points);
        }

        public static Point PointToRhPoint(string wkt, bool z = false)
        {
            // With z set, the expected prefix is "POINT Z(" with no space before the parenthesis.
            // Without it, the prefix is "POINT(".
            string zString = z ? " Z" : "";
            // Group 2 is the coordinate text, trimmed and split on spaces. For example, "10 20 5"
            // gives X 10, Y 20 and, with z, Z 5.
            var pointRaw = new Regex($@"(POINT{zString}\()([\(\)\d\.\,\-\s\(]*)(\))")
                .Match(wkt).Groups[2].ToString().Trim().Split(' ');

            double Z = z ? Convert.ToDouble(pointRaw[2]) : 0;

            var point = new Point3d(Convert.ToDouble(pointRaw[0]), Convert.ToDouble(pointRaw[1]), Z);
            return new Point(point);
        }
    }
}

/*
 * Fits a circular arc through three points in space and samples it. CreateArc sets the center,
 * radius, swept angle and two in-plane unit vectors, and Arc(t) builds points from them, so
 * CreateArc must run first.
 */
using System;
using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public class ArcSolver
    {
        Vector3 _FDirP1;
        Vector3 _FDirP2;
        public Vector3 Center { get; private set; }
        public double Radius { get; private set; }
        public double Angle { get; private set; }
        /// <summary>
        /// Arc(0) returns P1 and Arc(1) the end of the sweep; for P1 (1,0,0), P2 (0,1,0), P3
        /// (-1,0,0), Arc(0.5) gives (0,1,0).
        /// </summary>
        public Vector3 Arc(double t)
        {
            double tAngle = t * Angle;
            return Center + Vector3.Multiply(_FDirP1, (float)(Radius * Math.Cos(tAngle))) +
                Vector3.Multiply(_FDirP2, (float)(Radius * Math.Sin(tAngle)));
        }

        public bool CreateArc(Vector3 P1, Vector3 P2, Vector3 P3)
        {
            Vector3 PS1 = (P2 + P3) / 2f;
            Vector3 PS2 = (P1 + P3) / 2f;

            Vector3 LDir1 = (P2 - P1) / (-2);
            Vector3 LDir2 = Vector3.Cross(P3 - P1, P2 - P1);

            // LDir runs along the perpendicular bisector of P2-P3 in the points' plane; a moves
            // along it until the offset from PS2 is orthogonal to the P1-P3 chord.
            Vector3 LDir = Vector3.Cross(Vector3.Normalize(LDir2), P2 - PS1);
            Vector3 Nt = Vector3.Normalize(P1 - PS2);

            float b = Vector3.Dot(LDir, Nt);
            Angle = Math.PI; //If angle is 0, then a semi-circle path will be returned (Called ByPass in RAPID)
            bool pointsAreInLine = false;
            // Collinear points give a zero or NaN b, so Angle stays at π.
            if (b != 0 && !float.IsNaN(b)) //check if not parallel
            {
                float a = Vector3.Dot(LDir1, Nt) / b;
                Center = PS1 + Vector3.Multiply(LDir, a);
                Radius = (Center - P1).Length();

                Vector3 D1 = Vector3.Normalize(P1 - Center);
                _FDirP1 = D1;
                Vector3 D3 = Vector3.Normalize(P3 - Center);

                Angle = Math.Acos(Vector3.Dot(D1, D3));
                if (Angle != 0)
                {
                    pointsAreInLine = true;
                    D1 = P2 - P1;
                    D3 = P2 - P3;
                    // A positive dot product means the angle at P2 is acute, so P2 lies on the
                    // longer arc and the sweep becomes 2π minus the acos result.
                    if (Vector3.Dot(D1, D3) > 0)
                        Angle = Math.PI * 2 - Angle;
                }
            }
            _FDirP2 = Vector3.Normalize(Vector3.Cross(-LDir2, P1 - Center));
            return pointsAreInLine;
        }

    }
}

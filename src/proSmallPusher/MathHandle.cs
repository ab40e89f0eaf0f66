/*
 * Stateless 2D geometry helpers: segment intersection and rotation about the origin, each offered
 * in the XY plane and in the XZ plane. The XZ variants swap y and z, run the XY routine, and swap
 * the result back, so an XZ intersection always comes back with y set to 0. Init and RemoveAtAll
 * are empty.
 */
using UnityEngine;

namespace proSmallPusher
{
    public class MathHandle
    {
        public MathHandle()
        {
            __Init();
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public Vector3 GetIntersectionXZ(Vector3 lineAStart, Vector3 lineAEnd, Vector3 lineBStart, Vector3 lineBEnd) {
            return __SwitchYZ(__GetIntersection(__SwitchYZ(lineAStart), __SwitchYZ(lineAEnd), __SwitchYZ(lineBStart), __SwitchYZ(lineBEnd)));
        }

        public Vector3 GetIntersectionXY(Vector3 lineAStart, Vector3 lineAEnd, Vector3 lineBStart, Vector3 lineBEnd) {
            return __GetIntersection(lineAStart, lineAEnd, lineBStart, lineBEnd);
        }

        public Vector3 RotaFormCenterXY(float angle, Vector3 v3)
        {
            return __RotaFormCenterXY(angle, v3);
        }
        public Vector3 RotaFormCenterXZ(float angle, Vector3 v3)
        {
            return __RotaFormCenterXZ(angle, v3);
        }

        void __Init()
        {

        }


        void __RemoveAtAll()
        {
        }





        Vector3 __SwitchYZ(Vector3 v3) {
            return new Vector3(v3.x, v3.z, v3.y);
        }

        Vector3 __GetIntersection(Vector3 lineAStart, Vector3 lineAEnd, Vector3 lineBStart, Vector3 lineBEnd) {
            float lineAStartX = lineAStart.x;
            float lineAStartY = lineAStart.y;
            float lineAEndX = lineAEnd.x;
            float lineAEndY = lineAEnd.y;
            float lineBStartX = lineBStart.x;
            float lineBStartY = lineBStart.y;
            float lineBEndX = lineBEnd.x;
            float lineBEndY = lineBEnd.y;
            // Two vertical or two horizontal segments, whether collinear or just parallel, return
            // Vector3.zero. Vector3.zero is also the result whenever no crossing is found, so
            // callers cannot tell it apart from a real crossing at the origin.
            if (lineAStartX == lineAEndX && lineBStartX == lineBEndX && lineAStartX == lineBStartX) {
                return Vector3.zero;
            }
            if (lineAStartY == lineAEndY && lineBStartY == lineBEndY && lineAStartY == lineBStartY) {
                return Vector3.zero;
            }
            if (lineAStartX == lineAEndX && lineBStartX == lineBEndX) {
                return Vector3.zero;
            }
            if (lineAStartY == lineAEndY && lineBStartY == lineBEndY) {
                return Vector3.zero;
            }
            float x, y;
            // With A vertical, x is A's x and y comes from B's line y = kx + b; e.g. A (1,0)-(1,5)
            // and B (0,0)-(2,4) give k = 2, b = 0, x = 1, y = 2.
            if (lineAStartX == lineAEndX) {//求AB为垂直线段时交点
                float k = (lineBEndY - lineBStartY) / (lineBEndX - lineBStartX);//斜率
                float b = -k * lineBStartX + lineBStartY;
                x = lineAStartX;
                y = b + k * lineAStartX;
            }
            else
            if (lineBStartX == lineBEndX) {//求CD为垂直线段时交点
                float mk = (lineAEndY - lineAStartY) / (lineAEndX - lineAStartX);//斜率
                float t = -mk * lineAStartX + lineAStartY;
                x = lineBStartX;
                y = t + mk * lineBStartX;
            }
            else
            { 
                // Both lines are written as y = slope*x + constant and solved together. Equal
                // slopes make k - mk zero, and the float division then gives infinity or NaN,
                // which fails the range check below, so zero is returned.
                float mk = (lineAEndY - lineAStartY) / (lineAEndX - lineAStartX);//斜率
                float t = -mk * lineAStartX + lineAStartY;//常数项
                float k = (lineBEndY - lineBStartY) / (lineBEndX - lineBStartX);//斜率
                float b = -k * lineBStartX + lineBStartY;
                //联立二元一次方程求交点
                x = (t - b) / (k - mk);
                y = b + k * x;
            }
            // The point from the infinite lines only counts if it lies within the bounding box of
            // both segments, endpoints included.
            if (IsInsideLine(lineAStart, lineAEnd, x, y) && IsInsideLine(lineBStart, lineBEnd, x, y)) {
                return new Vector3(x, y, 0);
            }
            return Vector3.zero;
        }
        //判断点是否在线段内
        bool IsInsideLine(Vector3 start, Vector3 end, float x, float y) {
            // Each axis is checked in both orders, so a segment's start may be on either side of
            // its end.
            return ((x >= start.x && x <= end.x) || (x >= end.x && x <= start.x))
                 && ((y >= start.y && y <= end.y) || (y >= end.y && y <= start.y));
        }

        Vector3 __RotaFormCenter(float angle, Vector2 v2)
        {

            // Counterclockwise rotation about the origin by angle degrees; e.g. 90 degrees turns
            // (1,0) into (0,1) up to float rounding. The Vector2 result is widened to a Vector3
            // with z = 0.
            float R = angle * Mathf.Deg2Rad;

            float x = Mathf.Cos(R) * v2.x - Mathf.Sin(R) * v2.y;

            float y = Mathf.Cos(R) * v2.y + Mathf.Sin(R) * v2.x;

            return new Vector2(x, y);
        }

        Vector3 __RotaFormCenterXY(float angle,Vector3 v3)
        {
            Vector2 v2 = __RotaFormCenter(angle, new Vector2(v3.x, v3.y));
            return new Vector3(v2.x,v2.y,v3.z);
        }

        Vector3 __RotaFormCenterXZ(float angle, Vector3 v3)
        {
            Vector2 v2 = __RotaFormCenter(angle, new Vector2(v3.x, v3.z));
            // The XZ variant keeps y and puts the rotated second component back into z.
            return new Vector3(v2.x, v3.y,v2.y);
        }
    }

}

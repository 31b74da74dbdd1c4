using UnityEngine;

[System.Serializable]
public class Bezier2D
{
    /// <summary>
    /// Names which two world axes the curve uses; the third output axis is always zero.
    /// </summary>
    public enum eBezierPlane
    {
        xz,
        xy,
        zy,
    }
    public eBezierPlane BezierPlane = eBezierPlane.xz;
    public Vector3 p0 = Vector3.zero;
    public Vector3 p1 = Vector3.zero;
    public Vector3 p2 = Vector3.zero;
    public Vector3 p3 = Vector3.zero;

    public Color m_CurveColor = Color.yellow;
    public Color m_StartToEndColor = Color.blue;
    public Color m_SplitColor = Color.white;
    public Color m_PointsColor = Color.red;
    public Color m_CageColor = new Color(0.0f, 0.6f, 0.0f);

    public float m_DrawLineFrequency = 1.0f;   // how many segment lines are draw between any given start and end

    public void SetPoints( Vector3 inP0, Vector3 inP1, Vector3 inP2, Vector3 inP3 )
    {
        p0 = inP0;
        p1 = inP1;
        p2 = inP2;
        p3 = inP3;
    }

    public void SetDrawColors( Color inCurve, Color inStartToEnd, Color inSplit, Color inPoints, Color inCage )
    {
        m_CurveColor = inCurve;
        m_StartToEndColor = inStartToEnd;
        m_SplitColor = inSplit;
        m_PointsColor = inPoints;
        m_CageColor = inCage;

    }

    public Vector3 Evaluate( float t )
    {
        // t outside 0..1 is clamped, so the result stays between the end points.
        t = Mathf.Clamp(t, 0, 1.0f);
        float tt = t * t;
        float ttt = tt * t;
        float it = 1 - t;
        float itt = it * it;
        float ittt = itt * it;

        switch( BezierPlane )
        {
            case eBezierPlane.xy:
                // Cubic Bernstein form; at t = 0.5 the weights are 0.125, 0.375, 0.375, 0.125.
                return new Vector3(ittt * p0.x + 3.0f * itt * t * p1.x + 3.0f * it * tt * p2.x + ttt * p3.x,
                    ittt * p0.y + 3.0f * itt * t * p1.y + 3.0f * it * tt * p2.y + ttt * p3.y,
                    0);

            case eBezierPlane.xz:
                return new Vector3(ittt * p0.x + 3.0f * itt * t * p1.x + 3.0f * it * tt * p2.x + ttt * p3.x,
                    0,
                    ittt * p0.z + 3.0f * itt * t * p1.z + 3.0f * it * tt * p2.z + ttt * p3.z);

            case eBezierPlane.zy:
                return new Vector3(0,
                    ittt * p0.y + 3.0f * itt * t * p1.y + 3.0f * it * tt * p2.y + ttt * p3.y,
                    ittt * p0.z + 3.0f * itt * t * p1.z + 3.0f * it * tt * p2.z + ttt * p3.z);
        }

        Debug.LogWarning("Something went wrong evaluating a bezier curve!");
        return Vector3.zero;
    }


    public Vector3 EvaluateByDistance( float inDistance )
    {
        // warning this is a tangent based solution of curve length!, but it is pretty close to the truth (and it is fast)
        float length = (p3 - p0).magnitude;

        // t = d/L

        float t = Mathf.Clamp(inDistance / length, 0.0f, 1.0f);

        // Uses the distance from p0 to p3 as the curve length, not CurveLength; a zero length
        // gives NaN for t.
        return Evaluate(t);
    }


    public float CurveLength()
    {
        // get curve length ( this is an approximation)
        float fLength = 0.0f;

        // Five chords through t = 0, 0.2, 0.4, 0.6, 0.8 and p3; the sum never exceeds the true arc
        // length.
        int counts = 5;
        float fOOC = 1.0f / counts;
        Vector3 prev = p0;
        for( int i = 1; i < counts; i++ )
        {
            Vector3 now = Evaluate(i * fOOC);
            fLength += (now - prev).magnitude;
            prev = now;
        }
        // Add the end length
        fLength += (p3 - prev).magnitude;

        return fLength;
    }


    public void DrawCurve()
    {
        Vector3 start;
        Vector3 end;

        Vector3 range = p3 - p0;

        Debug.DrawLine(p0, p3, m_StartToEndColor);

        // Get the segments length and add a draw for each "frequency" amount!
        float fLength = Vector3.Distance(p0, p3);
        // Segment count is start-to-end distance times frequency, e.g. 10 units at 1.0 gives 10
        // segments plus one extra sample; at least one.
        int segments = Mathf.Max((int)(fLength * m_DrawLineFrequency), 1);
        float fOOS = 1.0f / segments;
        Vector3 pnow = p0;
        for( int i = 0; i < segments + 1; i++ )
        {
            // Pairs each straight-line point with the curve point at the same t to draw the split
            // lines.
            end = p0 + (range * (i * fOOS));

            start = Evaluate(i * fOOS);

            Debug.DrawLine(end, start, m_SplitColor);

            if( i > 0 )
            {
                end = pnow;

                Debug.DrawLine(end, start, m_CurveColor);
            }

            pnow = start;
        }


        // points
        Debug.DrawLine(p0, p0 + new Vector3(0, 10, 0), m_PointsColor);
        Debug.DrawLine(p1, p1 + new Vector3(0, 10, 0), m_PointsColor);
        Debug.DrawLine(p2, p2 + new Vector3(0, 10, 0), m_PointsColor);
        Debug.DrawLine(p3, p3 + new Vector3(0, 10, 0), m_PointsColor);


        // Cage
        Debug.DrawLine(p0, p1, m_CageColor);
        Debug.DrawLine(p1, p2, m_CageColor);
        Debug.DrawLine(p2, p3, m_CageColor);
    }
}

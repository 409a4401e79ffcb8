using UnityEngine;

/// <summary>
/// Helper class with methods and common types that may be used from various other scripts
/// 
/// Access with: scrHelper.?????
/// </summary>
public static class scrHelper
{
    /// <summary>
    /// Returns the point on a line closest to certain point
    /// </summary>
    /// <param name="vecLinePointA">Point A of the line</param>
    /// <param name="vecLinePointB">Point B of the line</param>
    /// <param name="vecPoint">The point off the line</param>
    public static Vector3 GetClosestPointOnLine(Vector3 vecLinePointA, Vector3 vecLinePointB, Vector3 vecPoint)
    {
        Vector3 vecPointToLine = vecPoint - vecLinePointA;
        Vector3 vecLineDirection = (vecLinePointB - vecLinePointA).normalized;
        float fLength = Vector3.Distance(vecLinePointA, vecLinePointB);
        float fDot = Vector3.Dot(vecLineDirection, vecPointToLine);
        // Clamps the projection to the segment. With A (0,0,0), B (10,0,0) and P (4,3,0), the
        // result is (4,0,0); P (-2,5,0) gives A, and P (15,1,0) gives B. If A equals B, the
        // direction is zero and A is returned.
        if (fDot <= 0)
        {
            return vecLinePointA;
        }
        else if (fDot >= fLength)
        {
            return vecLinePointB;
        }
        else
        {
            return vecLinePointA + vecLineDirection * fDot;
        }
    }

    /// <summary>
    /// Debugmethod: Writes errors to console
    /// </summary>
    /// <param name="strText">text to write</param>
    /// <param name="bError">Whether it is an error</param>
    public static void DebugLog(string strText, bool bError)
    {
        // Only errors are logged, so the one-argument overload writes nothing.
        if (bError)
        {
            Debug.Log("ER: " + strText);
        }
    }
    public static void DebugLog(string strText)
    {
        DebugLog(strText, false);
    }
}

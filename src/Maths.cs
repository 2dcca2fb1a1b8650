using UnityEngine;


public static class Maths
{
	/// <summary>
	/// Even-odd ray casting: each polygon edge that straddles p.y and lies to the right of p flips
	/// the result. A point exactly on an edge can land either side. An empty array returns false.
	/// </summary>
	public static bool ContainsPoint(Vector2[] polyPoints, Vector2 p)
	{
		var j = polyPoints.Length - 1;
		var inside = false;
		// j trails i by one vertex, so the first pass pairs the last vertex with the first and
		// closes the polygon.
		for (var i = 0; i < polyPoints.Length; j = i++)
		{
			if (((polyPoints[i].y <= p.y && p.y < polyPoints[j].y) ||
				 (polyPoints[j].y <= p.y && p.y < polyPoints[i].y)) &&
				(p.x < (polyPoints[j].x - polyPoints[i].x) * (p.y - polyPoints[i].y) / (polyPoints[j].y - polyPoints[i].y) + polyPoints[i].x))
				inside = !inside;
		}
		return inside;
	}


	public static float DistancePointLineSeg(Vector2 v, Vector2 w, Vector2 p)
	{
		// Return minimum distance between line segment vw and point p
		float l2 = (w - v).sqrMagnitude; // i.e. |w-v|^2 -  avoid a sqrt
		// A zero-length segment would divide by zero below, so the distance to the single point is
		// returned instead.
		if (l2 == 0.0) return (p - v).magnitude; // v == w case
		// Consider the line extending the segment, parameterized as v + t (w - v).
		// We find projection of point p onto the line. 
		// It falls where t = [(p-v) . (w-v)] / |w-v|^2
		float t = Vector2.Dot(p - v, w - v) / l2;
		if (t < 0.0) return (p - v).magnitude; // Beyond the 'v' end of the segment
		else if (t > 1.0) return (p - w).magnitude;  // Beyond the 'w' end of the segment
		Vector2 projection = v + t * (w - v);  // Projection falls on the segment
		return (p - projection).magnitude;
	}


	/// <summary>
	/// Same as DistancePointLineSeg but returns the squared distance. This is cheaper when only
	/// comparing distances.
	/// </summary>
	public static float DistanceSqrPointLineSeg(Vector2 v, Vector2 w, Vector2 p)
	{
		// Return minimum distance between line segment vw and point p
		float l2 = (w - v).sqrMagnitude; // i.e. |w-v|^2 -  avoid a sqrt
		if (l2 == 0.0) return (p - v).sqrMagnitude; // v == w case
		// Consider the line extending the segment, parameterized as v + t (w - v).
		// We find projection of point p onto the line. 
		// It falls where t = [(p-v) . (w-v)] / |w-v|^2
		float t = Vector2.Dot(p - v, w - v) / l2;
		if (t < 0.0) return (p - v).sqrMagnitude; // Beyond the 'v' end of the segment
		else if (t > 1.0) return (p - w).sqrMagnitude;  // Beyond the 'w' end of the segment
		Vector2 projection = v + t * (w - v);  // Projection falls on the segment
		return (p - projection).sqrMagnitude;
	}


	public static bool SegmentIntersectSegment(Vector2 a1, Vector2 a2,
		Vector2 b1, Vector2 b2, ref Vector2 intersectionPt)
	{ 
		// A near-zero denominator means the lines are parallel. The tolerance 0.00001 is absolute,
		// so very short segments can count as parallel.
		float denominator = ((b2.y - b1.y) * (a2.x - a1.x)) - ((b2.x - b1.x) * (a2.y - a1.y));
		float numerator1 = ((b2.x - b1.x) * (a1.y - b1.y)) - ((b2.y - b1.y) * (a1.x - b1.x));
		float numerator2 = ((a2.x - a1.x) * (a1.y - b1.y)) - ((a2.y - a1.y) * (a1.x - b1.x));
		

		// Detect coincident lines (has a problem, read below)
		if (Mathf.Abs(denominator) <= 0.00001f)
		{     
			// WARNING: If the two coincident lines are directed towards each other, and the second line starts in the middle of the first
		    // we will get interpreted that there is no intersection (they are parallel), however the whole second line is in collision 
			// with the first line.
			if(Mathf.Abs(numerator1) <= 0.00001f && Mathf.Abs(numerator2) <= 0.00001f)
			{
				// They are coincident
				intersectionPt = (a1+a2) * 0.5f;
			}
			return false; 
		}     

		// Otherwise, lines intersect
		float ua = numerator1 / denominator;
		float ub = numerator2 / denominator;

		// ua and ub are the positions along a and b. Both must lie in [0,1] for the segments
		// themselves, not just their lines, to cross.
		if (ua >= 0.0f && ua <= 1.0f && ub >= 0.0f && ub <= 1.0f)
		{
			intersectionPt.x = a1.x + ua * (a2.x - a1.x);
			intersectionPt.y = a1.y + ua * (a2.y - a1.y);
			return true;
		}

		return false; // No intersection (either parallel or collinear)
	}










	
	
	/// <summary>
	/// Smoothstep easing 3v²-2v³ with zero slope at both ends. value is not clamped, so inputs
	/// outside [0,1] overshoot.
	/// </summary>
	public static float Hermite(float start, float end, float value)
	{
		return Mathf.Lerp (start, end, value * value * ((3.0f - (2 * value))));
	}


	
	
	/// <summary>
	/// Ease-out: fast at the start, slowing as value nears 1.
	/// </summary>
	public static float Sinerp(float start, float end, float value)
	{
		return Mathf.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
	}


	
	
	/// <summary>
	/// Ease-in: slow at the start, fast as value nears 1.
	/// </summary>
	public static float Coserp(float start, float end, float value)
	{
		return Mathf.Lerp(start, end, 1.0f - Mathf.Cos(value * Mathf.PI * 0.5f));
	}


	
	
	/// <summary>
	/// Clamps value, then shapes it to overshoot the end and settle back. At value 0 it returns
	/// start and at 1 it returns end.
	/// </summary>
	public static float Berp(float start, float end, float value)
	{
		value = Mathf.Clamp01(value);
		value = (Mathf.Sin(value * Mathf.PI * (0.2f + 2.5f * value * value * value)) * Mathf.Pow(1f - value, 2.2f) + value) * (1f + (1.2f * (1f - value)));
		
		return start + (end - start) * value;
	}


	
	
	/// <summary>
	/// Maps x in [min,max] to a smooth 0..1 curve. Example: min 0, max 10, x 5 gives 0.5. If min
	/// equals max, this divides by zero.
	/// </summary>
	public static float SmoothStep(float x, float min, float max)
	{
		x = Mathf.Clamp (x, min, max);
		float v1 = (x - min) / (max - min);
		float v2 = (x - min) / (max - min);
		return -2 * v1 * v1 * v1 + 3 * v2 * v2;
	}


	
	
	/// <summary>
	/// Unlike Mathf.Lerp, value is not clamped, so this extrapolates beyond start and end.
	/// </summary>
	public static float Lerp(float start, float end, float value)
	{
		return ((1.0f - value) * start) + (value * end);
	}


	/// <summary>
	/// Projects onto the infinite line through both points. The result can lie past either end.
	/// Identical points normalise to zero and return lineStart.
	/// </summary>
	public static Vector3 NearestPoint(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
	{
		Vector3 fromStart = Vector3.Normalize(lineEnd - lineStart);
    	float proj = Vector3.Dot(point - lineStart, fromStart) / Vector3.Dot(fromStart, fromStart);
    	return lineStart + proj * fromStart;
	}


	public static Vector3 NearestPointStrict(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
	{
		Vector3 fullDirection = lineEnd - lineStart;
		Vector3 fromStart = Vector3.Normalize(fullDirection);
    	float proj = Vector3.Dot(point - lineStart, fromStart) / Vector3.Dot(fromStart, fromStart);
    	// The projection is clamped to the segment length, so the result stays between lineStart
    	// and lineEnd.
    	return lineStart + Mathf.Clamp(proj, 0.0f, Vector3.Magnitude(fullDirection)) * fromStart;
	}


	/// <summary>
	/// A sine whose frequency rises with x, scaled down by (1-x), so the bounces fade to 0 at x=1.
	/// </summary>
	public static float Bounce(float x)
	{
		return Mathf.Abs(Mathf.Sin(6.28f * (x + 1f) * (x + 1f)) * (1f - x));
	}


	public static bool Approx(float val, float about, float range)
	{
		return ((Mathf.Abs(val - about) < range));
	}


	public static bool Approx(Vector3 val, Vector3 about, float range)
	{
		// Compares squared lengths against range², which avoids a square root.
		return ((val - about).sqrMagnitude < range * range);
	}


	/// <summary>
	/// Interpolates angles in degrees across the 0/360 wrap. Example: start 350, end 10 moves +20
	/// through 360 rather than -340. The result may fall outside 0..360.
	/// </summary>
	public static float Clerp (float start, float end, float value)
	{
        var min = 0f;
        var max = 360f;
		var half = Mathf.Abs((max - min) / 2.0f);
        var retVal = 0.0f;
        var diff = 0.0f;

		if ((end - start) < -half)
		{
            diff = ((max - start) + end) * value;
            retVal = start + diff;
        }
		else if ((end - start) > half)
		{
			diff = -((max - end) + start) * value;
            retVal = start + diff;
        }
		else
		{
            retVal = start + (end - start) * value;
        }
		
		return retVal;
    }	
	
	
	public static Vector3 ToVector3(Vector2 vec)
	{
		return new Vector3(vec.x, vec.y, 0.0f);
	}


	public static Vector2 ToVector2(Vector3 vec)
	{
		return new Vector2(vec.x, vec.y);
	}


	/// <summary>
	/// Zeroes the camera rotation temporarily so the corners are axis-aligned, then restores it.
	/// Assumes the view plane is at world z = 0 and that Camera.main exists.
	/// </summary>
	public static Rect GetViewRect()
	{
		Rect rect = new Rect(0, 0, 0, 0);
		Transform camTrans = Camera.main.transform;		
		Vector3 oldRot = camTrans.eulerAngles;
		camTrans.eulerAngles = Vector3.zero;

		Vector3 corner1 = Camera.main.ViewportToWorldPoint(
			new Vector3(0.0f, 0.0f, Mathf.Abs(camTrans.position.z)));
		
		Vector3 corner2 = Camera.main.ViewportToWorldPoint(
			new Vector3(1.0f, 1.0f, Mathf.Abs(camTrans.position.z)));

		rect.x = corner1.x;
		rect.y = corner1.y;
		rect.width = corner2.x - corner1.x;
		rect.height = corner2.y - corner1.y;
		camTrans.eulerAngles = oldRot;

		return rect;
	}


	public static Rect GetViewRectAlternate()
	{
		Rect rect = new Rect(0, 0, 0, 0);
		Transform camTrans = Camera.main.transform;
		
		float d = Mathf.Abs(Camera.main.transform.position.z);

		// Dont consider rolled camera

		Vector3 p = new Vector3(0, Mathf.Tan(Mathf.Deg2Rad * Camera.main.fieldOfView * 0.5f), 1);
		Debug.Log(Vector3.Angle(p, Vector3.forward));

		rect.y = camTrans.position.y - p.y * Mathf.Abs(d);

		rect.height = p.y * Mathf.Abs(d) * 2;

		rect.x = camTrans.position.x - rect.height * Camera.main.aspect * 0.5f;
		rect.width = 2.0f * ((rect.height * Camera.main.aspect)) * 0.5f;

		return rect;
	}
	
	
	/// <summary>
	/// Builds per-vertex tangents from triangle UV gradients. The mesh needs uv and normals arrays
	/// the same length as the vertices.
	/// </summary>
	public static void calculateMeshTangents (Mesh mesh)
	{
        //speed up math by copying the mesh arrays
        int[] triangles = mesh.triangles;
        Vector3[] vertices = mesh.vertices;
        Vector2[] uv = mesh.uv;
        Vector3[] normals = mesh.normals;
             
        //variable definitions
        int triangleCount = triangles.Length;
        int vertexCount = vertices.Length;
             
        Vector3[] tan1 = new Vector3[vertexCount];
        Vector3[] tan2 = new Vector3[vertexCount];
             
        Vector4[] tangents = new Vector4[vertexCount];
             
        for (long a = 0; a < triangleCount; a += 3) {
            long i1 = triangles[a + 0];
            long i2 = triangles[a + 1];
            long i3 = triangles[a + 2];
                 
            Vector3 v1 = vertices[i1];
            Vector3 v2 = vertices[i2];
            Vector3 v3 = vertices[i3];
                 
            Vector2 w1 = uv[i1];
            Vector2 w2 = uv[i2];
            Vector2 w3 = uv[i3];
                 
            float x1 = v2.x - v1.x;
            float x2 = v3.x - v1.x;
            float y1 = v2.y - v1.y;
            float y2 = v3.y - v1.y;
            float z1 = v2.z - v1.z;
            float z2 = v3.z - v1.z;
                 
            float s1 = w2.x - w1.x;
            float s2 = w3.x - w1.x;
            float t1 = w2.y - w1.y;
            float t2 = w3.y - w1.y;

			// UVs that are degenerate, with zero area, make this infinite, and the tangents of the
			// touching vertices become non-finite.
			float r = 1.0f / (s1 * t2 - s2 * t1);

			Vector3 sdir = new Vector3 ((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
    	    Vector3 tdir = new Vector3 ((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);
                 
            // Shared vertices accumulate the tangent of every adjacent triangle, then get
            // normalised in the second pass.
            tan1[i1] += sdir;
            tan1[i2] += sdir;
            tan1[i3] += sdir;
                 
            tan2[i1] += tdir;
            tan2[i2] += tdir;
            tan2[i3] += tdir;
        }
             
        for (long a = 0; a < vertexCount; ++a) {
            Vector3 n = normals[a];
            Vector3 t = tan1[a];
                 
            // Gram-Schmidt makes the tangent perpendicular to the normal.
            Vector3.OrthoNormalize(ref n, ref t);
            tangents[a].x = t.x;
            tangents[a].y = t.y;
            tangents[a].z = t.z;
                 
            // w stores handedness, -1 where the UVs are mirrored, for the shader to rebuild the
            // bitangent.
            tangents[a].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[a]) < 0.0f) ? -1.0f : 1.0f;
        }
        mesh.tangents = tangents;
    }


	//--------------------------------- Function Description -------------------//
	//----------GetRandomPointOnLine(Vector3 start, End)
	//----------  Pick a random point on a line
	//----------------- Input Parameters --------------------------//
	// Vector3 start, End:	        Start and end of a Lines
	//--------------------------------------------------------------//

	public static Vector3 GetRandomPointOnLine(Vector3 start, Vector3 end)
	{
		float randLerp = UnityEngine.Random.Range(0.0f,1.0f);
		Vector3 dir = end-start;
		return start + dir * randLerp;
	}

	//--------------------------------- Function Description -------------------//
	//----------GetMidpointOnLine(Vector3 start, Vector3 End, float midPoint)
	//----------  Pick a point along a line from a a normalised float value
	//------------------ Input Parameters --------------------------//
	// Vector3 start, End:	        Start and end of a Lines
	// float midPoint:              Point along a line i.e. 0.5 = Centre
	//--------------------------------------------------------------//

	public static Vector3 GetMidpointOnLine(Vector3 start, Vector3 end, float midPoint)
	{
		midPoint = Mathf.Clamp01(midPoint);
		Vector3 dir = end-start;	
		return start + dir * midPoint;
	}

}

/*
 * Builds the playfield floor as a list of FieldSegment cross-sections sorted by z, each carrying a
 * left and right edge x plus guard flags and relativeX values. ReMeshField reads the lane points
 * held in leftPoints and rightPoints, merges both edges into one ascending set of z rows, and adds
 * one segment per row, or two where an edge has two vertices at that z. It then joins each
 * consecutive pair of segments into a quad GameObject through CreateMesh and stores the list in
 * lineObjects. MakeNewField runs the same row merge as a static function on JPoint0238 lists,
 * first sampling curved points into edge vertices, and it returns segments without creating
 * meshes. Both open the list with fixed segments at z -192 and 0 and close it with one at or past
 * MAX_FIELD_Z.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using OPS.Obfuscator.Attribute;

using Point = Edit.Point;
using Laser = Edit.Laser;

public partial class Field : MonoBehaviour
{
    /// <summary>
    /// Returns the laser with this id from the group that DoLaser finds, or null when DoLaser
    /// returns null. First throws InvalidOperationException if that group holds no laser with the
    /// id.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private Laser DoLaserPoint(Guid id, int belongs, Guid bid) {
        var yourEditLaser = DoLaser(id, belongs, bid);
        if (yourEditLaser != null)
            return yourEditLaser.Lasers.First(x => x.id == id);
        return null;
    }

    /// <summary>
    /// Makes a child GameObject that holds one quad. vertices needs at least four points, and the
    /// triangles 0-1-2 and 2-3-0 split the quad along the 0 to 2 diagonal, so the points must go
    /// around the quad in order. The name is also used as the renderer's sorting layer name.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private GameObject CreateMesh(List<Vector3> vertices, string name = "FieldMesh")
    {
        var triangles = new List<int>
        {
            0, 1, 2,
            2, 3, 0
        };
        // Parenting to this Field's transform keeps every quad under the field object, so the
        // quads move with it.
        var visualizer = new GameObject(name) { transform = { parent = transform } };
        visualizer.AddComponent<MeshFilter>();
        // Reading mesh on a new MeshFilter gives it its own Mesh instance, which the calls below
        // fill.
        var mesh = visualizer.GetComponent<MeshFilter>().mesh;
        var meshRenderer = visualizer.AddComponent<MeshRenderer>();
        meshRenderer.material = fieldMaterial;
        meshRenderer.sortingLayerName = name;
        // Vertices go in before triangles because SetTriangles checks its indices against the
        // vertex count that is already set.
        mesh.SetVertices(vertices);
        mesh.SetTriangles(triangles, 0);
        return visualizer;
    }

    /// <summary>
    /// Rebuilds lineObjects from the current leftPoints and rightPoints. The old quads are
    /// destroyed first so repeated calls do not leave stale GameObjects under the field.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void ReMeshField() {
        foreach (var point in lineObjects) {
            Destroy(point.Visual);
        }

        // The list always opens with two fixed segments at z -192 and 0, spanning x -96 to 96. The
        // first quad joins these two and covers the stretch before the lane points start.
        var vpList = new List<FieldSegment>()
        {
            new FieldSegment(-192, -96, 96, false, false, 0, 0, null),
            new FieldSegment(0, -96, 96, false, false, 0, 0, null)
        };
        
        // These vertex lists are fields, so they are cleared here to keep only this rebuild's lane
        // points in the row matching below.
        leftMeshVertices.Clear();
        rightMeshVertices.Clear();

        foreach (var point in this.leftPoints) {
            foreach (var item in point.LanePoints) {
                leftMeshVertices.Add(item);
            }
        }
        foreach (var point in this.rightPoints) {
            foreach (var item in point.LanePoints) {
                rightMeshVertices.Add(item);
            }
        }

        // Collects each distinct z over both edges. Matching uses exact float equality, so z
        // values that differ even slightly become separate rows.
        List<float> allZ = new List<float>();
        foreach (var item in leftMeshVertices) {
            if (!allZ.Contains(item.z))
                allZ.Add(item.z);
        }

        foreach (var item in rightMeshVertices) {
            if (!allZ.Contains(item.z))
                allZ.Add(item.z);
        }

        bool gardL = false, gardR = false;
        float relativeXL = 0, relativeXR = 0;
        // Walks the rows from low z to high. An edge with no vertex at the row gets its x from the
        // edge line at that z. An edge with three or more vertices at one z adds no segment for
        // that row.
        foreach (var currZ in allZ.OrderBy(x => x))
        {

            // Guard flags and relativeX come from the last point at or before this z, so each
            // value holds until the next point. Last throws InvalidOperationException if an edge
            // has no point at or below the z, so both edges need a point no later than the lowest
            // lane vertex.
            gardL = this.leftPoints.Last(x => x.z <= currZ).guard;
            gardR = this.rightPoints.Last(x => x.z <= currZ).guard;
            relativeXL = this.leftPoints.Last(x => x.z <= currZ).relativeX;
            relativeXR = this.rightPoints.Last(x => x.z <= currZ).relativeX;

            if (leftMeshVertices.Any(x => x.z == currZ))
            {
                if (leftMeshVertices.Count(x => x.z == currZ) == 1)
                {
                    if (rightMeshVertices.Any(x => x.z == currZ))
                    {
                        if (rightMeshVertices.Count(x => x.z == currZ) == 1)
                        {
                            vpList.Add(new FieldSegment(currZ, leftMeshVertices.FirstOrDefault(x => x.z == currZ).x, rightMeshVertices.FirstOrDefault(x => x.z == currZ).x,
                                gardL, gardR, relativeXL, relativeXR, null));
                        }
                        else if (rightMeshVertices.Count(x => x.z == currZ) == 2)
                        {
                            // Two right vertices at one z give two segments at the same z that
                            // share the single left x. The first segment uses the first right
                            // vertex and the second uses the last, so the quads switch from one
                            // right x to the other at this row.
                            vpList.Add(new FieldSegment(currZ, leftMeshVertices.FirstOrDefault(x => x.z == currZ).x, rightMeshVertices.First(x => x.z == currZ).x,
                                gardL, gardR, relativeXL, relativeXR, null));
                            vpList.Add(new FieldSegment(currZ, leftMeshVertices.FirstOrDefault(x => x.z == currZ).x, rightMeshVertices.Last(x => x.z == currZ).x,
                                gardL, gardR, relativeXL, relativeXR, null));
                        }
                    }
                    else
                    {
                        // No right vertex at this z, so the right x is read off the right edge
                        // line at this z through GetZtoLineOnX.
                        vpList.Add(new FieldSegment(currZ, leftMeshVertices.FirstOrDefault(x => x.z == currZ).x, GetZtoLineOnX(currZ, "RIGHT"),
                            gardL, gardR, relativeXL, relativeXR, null));
                    }
                }
                else if (leftMeshVertices.Count(x => x.z == currZ) == 2)
                {
                    if (rightMeshVertices.Any(x => x.z == currZ)) {
                        if (rightMeshVertices.Count(x => x.z == currZ) == 1)
                        {
                            vpList.Add(new FieldSegment(currZ, leftMeshVertices.First(x => x.z == currZ).x, rightMeshVertices.FirstOrDefault(x => x.z == currZ).x,
                                gardL, gardR, relativeXL, relativeXR, null));
                            vpList.Add(new FieldSegment(currZ, leftMeshVertices.Last(x => x.z == currZ).x, rightMeshVertices.FirstOrDefault(x => x.z == currZ).x,
                                gardL, gardR, relativeXL, relativeXR, null));
                        }
                        else if (rightMeshVertices.Count(x => x.z == currZ) == 2)
                        {
                            // When both edges have two vertices at the row, first is paired with
                            // first and last with last, which gives exactly two segments.
                            vpList.Add(new FieldSegment(currZ, leftMeshVertices.First(x => x.z == currZ).x, rightMeshVertices.First(x => x.z == currZ).x,
                                gardL, gardR, relativeXL, relativeXR, null));
                            vpList.Add(new FieldSegment(currZ, leftMeshVertices.Last(x => x.z == currZ).x, rightMeshVertices.Last(x => x.z == currZ).x,
                                gardL, gardR, relativeXL, relativeXR, null));
                        }
                    }
                    else
                    {
                        vpList.Add(new FieldSegment(currZ, leftMeshVertices.First(x => x.z == currZ).x, GetZtoLineOnX(currZ, "RIGHT"),
                            gardL, gardR, relativeXL, relativeXR, null));
                        vpList.Add(new FieldSegment(currZ, leftMeshVertices.Last(x => x.z == currZ).x, GetZtoLineOnX(currZ, "RIGHT"),
                            gardL, gardR, relativeXL, relativeXR, null));
                    }
                }
            }
            else if (rightMeshVertices.Any(x => x.z == currZ))
            {
                if (rightMeshVertices.Count(x => x.z == currZ) == 1)
                {
                    // Mirror of the case above: no left vertex at this z, so GetZtoLineOnX
                    // supplies the left x.
                    vpList.Add(new FieldSegment(currZ, GetZtoLineOnX(currZ, "LEFT"), rightMeshVertices.FirstOrDefault(x => x.z == currZ).x,
                        gardL, gardR, relativeXL, relativeXR, null));
                }
                else if (rightMeshVertices.Count(x => x.z == currZ) == 2)
                {
                    vpList.Add(new FieldSegment(currZ, GetZtoLineOnX(currZ, "LEFT"), rightMeshVertices.First(x => x.z == currZ).x,
                        gardL, gardR, relativeXL, relativeXR, null));
                    vpList.Add(new FieldSegment(currZ, GetZtoLineOnX(currZ, "LEFT"), rightMeshVertices.Last(x => x.z == currZ).x,
                        gardL, gardR, relativeXL, relativeXR, null));
                }
            }
            else
            {
                Debug.Log("l-0,r-0");
            }
        }

        // Each segment is joined to the next by one quad. Its corners are this segment's End, the
        // next one's End, the next one's Width and this one's Width, all at their Start2, which
        // walks around the quad in the order CreateMesh's triangles need. n segments give n-1
        // quads, and the last row gets none.
        for (var i = 0; i < vpList.Count; i++)
        {
            if (i < vpList.Count - 1)
            {
                var offsetZ = 0f;
                var vertexList = new List<Vector3>
                {
                    GetPosition(vpList[i].Start2, vpList[i].End, offsetZ),
                    GetPosition(vpList[i + 1].Start2, vpList[i + 1].End, offsetZ),
                    GetPosition(vpList[i + 1].Start2, vpList[i + 1].Width, offsetZ),
                    GetPosition(vpList[i].Start2, vpList[i].Width, offsetZ)
                };
                vpList[i].Visual = CreateMesh(vertexList);
            }
        }

        // The closing segment is added after the quad loop, so no quad reaches it. It sits at
        // MAX_FIELD_Z, or 192 past the last segment when that one is already at or beyond
        // MAX_FIELD_Z. For example, a last segment at 5000 with MAX_FIELD_Z no higher gives a
        // closing segment at 5192.
        if (vpList.Last().Start2 < MAX_FIELD_Z)
        {
            vpList.Add(new FieldSegment(MAX_FIELD_Z, -96, 96, false, false, 0,0, null));
        }
        else {
            vpList.Add(new FieldSegment(vpList.Last().Start2 + 192, -96, 96, false, false, 0, 0, null));
        }

        // Clear empties the old list object before the field is pointed at the new one, so any
        // other holder of the old list sees it empty.
        this.lineObjects.Clear();
        this.lineObjects = vpList;
        // Clears isDirty now that lineObjects matches leftPoints and rightPoints.
        isDirty = false;
        return;
    }

    /// <summary>
    /// Builds a segment list from edge points without touching the scene. Curved points are sampled
    /// into vertices, and the rows are then merged as in ReMeshField. A missing edge x is filled by
    /// GetXfromZ over that same edge's sampled vertices rather than by GetZtoLineOnX.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public static List<FieldSegment> MakeNewField(List<JPoint0238> left, List<JPoint0238> right) {

        List<FieldSegment> vpList = new List<FieldSegment>()
        {
            new FieldSegment(-192, -96, 96, false, false, 0, 0, null),
            new FieldSegment(0, -96, 96, false, false, 0, 0, null)
        };
        
        List<Vector3> currLeftVisualPoints = new List<Vector3> { };
        List<Vector3> currRightVisualPoints = new List<Vector3> { };
        
        for (int i = 0; i < left.Count; i++) {
            // A point's curve value plus one is its sample count. Curve 0 or 1 is treated as a
            // straight corner. Curve 2 or more samples CurvePoints through the previous, current
            // and next point, so a curved point needs neighbours on both sides or the index goes
            // out of range.
            int currCurve = left[i].curve + 1;
            if (currCurve > 2)
            {
                if (KANGEKI.CURVE_FINENESS < 1)
                {
                    // Fineness below 1 lowers the sample count, and the result is kept between 2
                    // and 15. Example: curve 9 gives 10, and at fineness 0.5 that is CeilToInt(5)
                    // = 5. The divisor on the next lines is then currCurve - 1.
                    currCurve = Mathf.Clamp(Mathf.CeilToInt(currCurve * KANGEKI.CURVE_FINENESS), 2, 15);
                }
                // t runs from 0 to 1 in currCurve steps, and the sample at t = 1 is dropped. For
                // example, curve 4 gives 5 samples at t 0, 0.25, 0.5, 0.75 and 1, and the first
                // four are added.
                for (int j = 0; j < currCurve; j++)
                {
                    Vector3 stepPos = CurvePoints(left[i - 1], left[i], left[i + 1], (float)j / (float)(currCurve - 1));
                    if (j != currCurve - 1) {
                        currLeftVisualPoints.Add(stepPos);
                    }
                }
            }
            else
            {
                // A straight point adds a vertex only if it is not the last point and the next
                // point has curve exactly 1. A point followed by a curved point, or by one with
                // curve 0, adds nothing here, and the last point never adds a vertex through this
                // branch.
                if (i != left.Count - 1)
                {
                    if (left[i + 1].curve == 1)
                    {
                            Vector3 pos = GetPosition(left[i].z, left[i].x, 1);
                            currLeftVisualPoints.Add(pos);
                    }
                }
            }
        }
        // The right edge is sampled with the same rules as the left, into its own vertex list.
        for (int i = 0; i < right.Count; i++)
        {
            int currCurve = right[i].curve + 1;

            if (currCurve > 2)
            {
                if (KANGEKI.CURVE_FINENESS < 1)
                {
                    currCurve = Mathf.Clamp(Mathf.CeilToInt(currCurve * KANGEKI.CURVE_FINENESS), 2, 15);
                }
                for (int j = 0; j < currCurve; j++)
                {
                    // Same sampling as the left edge: t = j / (currCurve - 1), and the last sample is
                    // dropped.
                    Vector3 stepPos = CurvePoints(right[i - 1], right[i], right[i + 1], (float)j / (float)(currCurve - 1));
                    if (j != currCurve - 1)
                    {
                        currRightVisualPoints.Add(stepPos);
                    }
                }
            }
            else
            {
                if (i != right.Count - 1)
                {
                    if (right[i + 1].curve == 1)
                    {
                            Vector3 pos = GetPosition(right[i].z, right[i].x, 1);
                            currRightVisualPoints.Add(pos);
                    }
                }
            }
        }
        
        // Distinct z rows across both sampled edges, compared by exact float equality as in
        // ReMeshField.
        var allPos = new List<float>();
        foreach (var pos in currLeftVisualPoints) {
            if (!allPos.Contains(pos.z))
                allPos.Add(pos.z);
        }

        foreach (var pos in currRightVisualPoints) {
            if (!allPos.Contains(pos.z))
                allPos.Add(pos.z);
        }
        
        var gardL = false;
        var gardR = false;
        float relativeXL = 0, relativeXR = 0;
        foreach (var barz in allPos.OrderBy(x => x))
        {
            // Flags here come from the gard field of the last point at or before the row. Last
            // throws InvalidOperationException when an edge has no such point.
            gardL = left.Last(landPos => landPos.z <= barz).gard;
            gardR = right.Last(landPos => landPos.z <= barz).gard;
            relativeXL = left.Last(x => x.z <= barz).relativeX;
            relativeXR = right.Last(x => x.z <= barz).relativeX;

            if (currLeftVisualPoints.Any(x => x.z == barz))
            {
                if (currLeftVisualPoints.Count(x => x.z == barz) == 1)
                {
                    if (currRightVisualPoints.Any(x => x.z == barz))
                    {
                        if (currRightVisualPoints.Count(x => x.z == barz) == 1)
                        {
                            vpList.Add(new FieldSegment(barz, currLeftVisualPoints.FirstOrDefault(x => x.z == barz).x, currRightVisualPoints.FirstOrDefault(x => x.z == barz).x,
                                gardL, gardR, relativeXL, relativeXR, null));
                        }
                        else if (currRightVisualPoints.Count(x => x.z == barz) == 2)
                        {
                            vpList.Add(new FieldSegment(barz, currLeftVisualPoints.FirstOrDefault(x => x.z == barz).x, currRightVisualPoints.First(x => x.z == barz).x,
                                gardL, gardR, relativeXL, relativeXR, null));
                            vpList.Add(new FieldSegment(barz, currLeftVisualPoints.FirstOrDefault(x => x.z == barz).x, currRightVisualPoints.Last(x => x.z == barz).x,
                                gardL, gardR, relativeXL, relativeXR, null));
                        }
                    }
                    else
                    {
                        // The right edge has no vertex at this row, so its x is taken from the
                        // right edge's own sampled vertices through GetXfromZ.
                        vpList.Add(new FieldSegment(barz, currLeftVisualPoints.FirstOrDefault(x => x.z == barz).x, GetXfromZ(barz, currRightVisualPoints),
                            gardL, gardR, relativeXL, relativeXR, null));
                    }
                }
                else if (currLeftVisualPoints.Count(x => x.z == barz) == 2)
                {
                    if (currRightVisualPoints.Any(x => x.z == barz))
                    {
                        if (currRightVisualPoints.Count(x => x.z == barz) == 1)
                        {
                            vpList.Add(new FieldSegment(barz, currLeftVisualPoints.First(x => x.z == barz).x, currRightVisualPoints.FirstOrDefault(x => x.z == barz).x,
                                gardL, gardR, relativeXL, relativeXR, null));
                            vpList.Add(new FieldSegment(barz, currLeftVisualPoints.Last(x => x.z == barz).x, currRightVisualPoints.FirstOrDefault(x => x.z == barz).x,
                                gardL, gardR, relativeXL, relativeXR, null));
                        }
                        else if (currRightVisualPoints.Count(x => x.z == barz) == 2)
                        {
                            vpList.Add(new FieldSegment(barz, currLeftVisualPoints.First(x => x.z == barz).x, currRightVisualPoints.First(x => x.z == barz).x,
                                gardL, gardR, relativeXL, relativeXR, null));
                            vpList.Add(new FieldSegment(barz, currLeftVisualPoints.Last(x => x.z == barz).x, currRightVisualPoints.Last(x => x.z == barz).x,
                                gardL, gardR, relativeXL, relativeXR, null));
                        }
                    }
                    else
                    {
                        vpList.Add(new FieldSegment(barz, currLeftVisualPoints.First(x => x.z == barz).x, GetXfromZ(barz, currRightVisualPoints),
                            gardL, gardR, relativeXL, relativeXR, null));
                        vpList.Add(new FieldSegment(barz, currLeftVisualPoints.Last(x => x.z == barz).x, GetXfromZ(barz, currRightVisualPoints),
                            gardL, gardR, relativeXL, relativeXR, null));
                    }
                }
            }
            else if (currRightVisualPoints.Any(x => x.z == barz))
            {
                if (currRightVisualPoints.Count(x => x.z == barz) == 1)
                {
                    // The left edge has no vertex at this row, so GetXfromZ over the left sampled
                    // vertices gives the left x.
                    vpList.Add(new FieldSegment(barz, GetXfromZ(barz, currLeftVisualPoints), currRightVisualPoints.FirstOrDefault(x => x.z == barz).x,
                        gardL, gardR, relativeXL, relativeXR, null));
                }
                else if (currRightVisualPoints.Count(x => x.z == barz) == 2)
                {
                    vpList.Add(new FieldSegment(barz, GetXfromZ(barz, currLeftVisualPoints), currRightVisualPoints.First(x => x.z == barz).x,
                        gardL, gardR, relativeXL, relativeXR, null));
                    vpList.Add(new FieldSegment(barz, GetXfromZ(barz, currLeftVisualPoints), currRightVisualPoints.Last(x => x.z == barz).x,
                        gardL, gardR, relativeXL, relativeXR, null));
                }
            }
            else
            {
                Debug.Log("l-0,r-0");
            }
        }

        // The same closing rule as ReMeshField applies: the list ends at MAX_FIELD_Z, or 192 past
        // the last segment when that one is already at or beyond MAX_FIELD_Z.
        if (vpList.Last().Start2 < MAX_FIELD_Z)
        {
            vpList.Add(new FieldSegment(MAX_FIELD_Z, -96, 96, false, false, 0, 0, null));
        }
        else
        {
            vpList.Add(new FieldSegment(vpList.Last().Start2 + 192, -96, 96, false, false, 0, 0, null));
        }

        // Every segment in the list is built with null as its last argument, and no GameObject or
        // mesh is created for any of them.
        return vpList;
    }
}

/*
 * Holds the points of one laser path and draws a lane from each point to the next, plus left and
 * right edge lanes. OrderBy keeps the points sorted by z, marks the first as HasTrail and the last
 * as IsLast. Insert and Delete flag nearby points with NeedsRedraw, and Draw rebuilds only flagged
 * points. Lasers is the very list given to Init until OrderBy swaps in a sorted copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Edit;

public class EditLaser : MonoBehaviour
{
    [SerializeField]
    private GameObject pointPrefab;
    [SerializeField]
    private GameObject childPrefab;
    [SerializeField]
    private Material defaultMaterial;
    [SerializeField]
    private Material defaultMaterial2;
    [SerializeField]
    private Material defaultMaterial3;
    [SerializeField]
    private Material linetMaterial;

    List<Laser> _points;
    GameObject _line;

    public Guid laserId;

    public List<Edit.Laser> Lasers { get => _points; set => _points = value; }
    public GameObject RootObject { get => _line; set => _line = value; }

    public EditLaser()
    {
        // Every instance draws its own new Guid when it is constructed.
        laserId = Guid.NewGuid();
    }

    public void Init(List<Laser> list)
    {
        Lasers = list;
        RootObject = gameObject;
    }

    /// <summary>
    /// The IsLast point has no next point, so its lane is removed and the loop stops there. Every
    /// other flagged point draws to Lasers[i + 1], which relies on OrderBy having marked the true
    /// last point.
    /// </summary>
    public void Draw()
    {
        for(int i = 0; i < Lasers.Count; i++)
        {
            if (Lasers[i].NeedsRedraw)
            {
                if (Lasers[i].pointCube == null)
                {
                    Lasers[i].CreatePointCube(pointPrefab, childPrefab);
                }
                Lasers[i].PositionPointCube();
                if (Lasers[i].IsLast)
                {
                    Lasers[i].DeleteLane();
                    break;
                }

                // The first point's level picks the body material, so the whole path uses one
                // material.
                var bodyMaterial = GetBodyMaterial(Lasers[0].level);
                Lasers[i].DrawOneFieldLane(Lasers[(i + 1)], bodyMaterial);
                Lasers[i].UpdateChildren();
                Lasers[(i + 1)].UpdateChildren();

                Lasers[i].LeftPoint.DrawOneFieldLane(Lasers[(i + 1)].LeftPoint, Lasers[i].LeftPoint, bodyMaterial, KANGEKI.COLOR_NOTE_MAGENTA);
                Lasers[i].RightPoint.DrawOneFieldLane(Lasers[(i + 1)].RightPoint, Lasers[i].RightPoint, bodyMaterial, KANGEKI.COLOR_NOTE_MAGENTA);
                Lasers[i].LaneObject.transform.parent = transform;
            }
        }
    }

    public Laser Insert(int z, int x)
    {
        // The new point goes after the last point with a smaller z. With points at 0, 96 and 192,
        // inserting at 120 puts it at index 2 and flags the points at 96 and 192. If no point lies
        // before z, the point is returned but not added.
        Laser p = Lasers.LastOrDefault(l => l.z < z);
        int index = Lasers.IndexOf(p);
        Laser note = new Laser(z, x, 0, 48, BelongsCodes.BelongsCode450);
        if (index != -1)
        {
            note.belongsId = laserId;
            note.belongsId = Lasers[index].belongsId;
            note.level = Lasers[0].level;
            Lasers.Insert(index+1, note);
            Lasers[index].NeedsRedraw = true;
            Lasers[(index + 2)].NeedsRedraw = true;
        }
        return note;
    }

    public void OrderBy()
    {
        // Old end markers are cleared so that after sorting only the new first and last points
        // carry them; an empty list makes First throw.
        if (Lasers.Any(p => p.HasTrail))
        {
            foreach (var point in Lasers.Where(p => p.HasTrail))        // 始点の解除
            {
                point.HasTrail = false;
            }
        }
        if (Lasers.Any(p => p.IsLast))
        {
            foreach (var point in Lasers.Where(p => p.IsLast))        // 終点の解除
            {
                point.IsLast = false;
            }
        }
        foreach (var point in Lasers)
        {
            point.NeedsRedraw = true;
        }
        Lasers = Lasers.OrderBy(p => p.z).ToList();
        Lasers.First().HasTrail = true;
        Lasers.Last().IsLast = true;
    }

    public void Delete(Laser point)
    {
        // Removing an end point hands its role to its neighbour first. OrderBy then flags every
        // point again, so Draw redraws the whole path.
        int index = Lasers.IndexOf(point);
        if(index == 0)
        {
            Lasers[1].HasTrail = true;
            Lasers[1].NeedsRedraw = true;
            Lasers[(2)].NeedsRedraw = true;
        }
        else if(index == Lasers.Count - 1)
        {
            Lasers[(index - 1)].IsLast = true;
            Lasers[(index - 1)].NeedsRedraw = true;
            Lasers[(index - 2)].NeedsRedraw = true;
        }
        else if(index != -1)
        {
            Lasers[(index - 1)].NeedsRedraw = true;
            Lasers[(index + 1)].NeedsRedraw = true;
        }
        Lasers[index].Delete();
        Lasers.Remove(point);
        OrderBy();
        Draw();
    }

    public void AllDelete()
    {
        foreach (var point in Lasers)
        {
            point.Delete();
        }
        Destroy(gameObject);
    }

    public void Activate(bool b)
    {
        RootObject.SetActive(b);
        foreach(var point in Lasers)
        {
            point.Activate(b);
        }
    }

    /// <summary>
    /// Level 3 and level 2 get their own materials; any other level uses the default.
    /// </summary>
    public Material GetBodyMaterial(int level)
    {
        if (level == 3) return defaultMaterial3;
        else if (level == 2) return defaultMaterial2;
        return defaultMaterial;
    }
}

/*
 * Draws one hold-style trail as a four-corner mesh and sets its colour state. TrailStart caches
 * the mesh and renderer and turns the two Placement endpoints into local X and Z extents. Update
 * reads them each frame to stretch the quad between the lane's current X and the far endpoint, and
 * destroys the object once the far endpoint's beat has passed. The Set* methods switch a TrailMode
 * that StatUpdate reads to run the timed blink, so TrailStart must run before any of them.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class NoteTrailCtrl : NoteControllerBase
{
    public Placement beginTrailProp;
    public Placement endTrailProp;
    public LaneCtrl parentLane;
    public GameObject corner1, corner2; //本体とつなぎ目でそれぞれCorner指定が変わる。
    /// <summary>
    /// Used as the renderer's sortingOrder in TrailStart.
    /// </summary>
    public int renderY; //touchとの描画われを防ぐ
    public float relX;  //vertexをべたっとつけるためのX補正値

    /// <summary>
    /// Z distance between the two Placement Y values after scaling by hiSpeed; Update puts the far
    /// edge of the quad at this Z.
    /// </summary>
    float length;    //終点から見た始点の相対座標であるべき？
    float endZ;
    float endX;
    float beginX;
    public bool isReverse;     //reverse地点があるかどうか
    public bool isSideLane;

    public Color onColor;
    public Color offColor;
    public Color halfColor;
    public Color darkColor;
    public bool ignore;

    public bool absolute; //laser用

    public bool blinking;     //点滅の変更信号
    public bool halfing;      //change to halfシグナル
    public bool setHalf;  //reverseturnに使われる
    public enum TrailMode
    {
        Default,
        Black,
        Half,
        Blink,
    }
    /// <summary>
    /// Blink period in seconds; StatUpdate flashes once per period and fades over half of it.
    /// </summary>
    float antiBlinkTime = 0.2f;
    float blinkTime;
    bool isOn;
    public bool isCorner;

    public int direction; //-1が左、1が右へそれようとしている

    Mesh mesh;
    MeshRenderer material;
    TrailMode blinkProp;

    /// <summary>
    /// Must run before Update, StatUpdate or any Set* call, because they all use the cached mesh
    /// and renderer. beginX takes endTrailProp.X and endX takes beginTrailProp.X as written.
    /// </summary>
    public void TrailStart()
    {
        mesh = gameObject.GetComponent<MeshFilter>().mesh;
        material = GetComponent<MeshRenderer>();
        material.material.renderQueue = KANGEKI.RQ_TRAIL;
        material.sortingOrder = renderY;
        material.material.color = offColor;

        darkColor = Color.gray;

        blinkTime = antiBlinkTime;
        blinkProp = TrailMode.Default;

        length = (endTrailProp.Y - beginTrailProp.Y) * GameCtrl.hiSpeed;
        endZ = beginTrailProp.Y * GameCtrl.hiSpeed;
        endZ = 0;
        beginX = endTrailProp.X;
        endX = beginTrailProp.X;
    }

    void Update()
    {
        // Once the end Placement's Scale is behind currentJusticeBeat the trail is finished, so
        // the object is removed before any mesh work.
        if (endTrailProp.Scale < GameCtrl.currentJusticeBeat)
        {
            Destroy(gameObject);
            return;
        }

        if (beginTrailProp.Scale < GameCtrl.currentJusticeBeat)
        {
            if (isCorner)
            {
                return;
            }

            // Fraction of the span already played. For example, with Y values 4 and 8 and
            // currentBeat 5, ratio is 0.25; with hiSpeed 2, length is 8 and the near edge lands at
            // Z 0 + 0.25 × 8 = 2. If both Y values are equal the denominator is zero.
            float ratio = (GameCtrl.currentBeat - beginTrailProp.Y) / (endTrailProp.Y - beginTrailProp.Y);

            float currentX = GameCtrl.GetLaneCurrentX(noteProp.Kind, isSideLane);
            float diff = 0;
            float yCood = 0;
            float trailWidth = KANGEKI.TRAIL_WIDTH;
            List<Vector3> positionList;
            // SetVertices replaces positions only, so the mesh's existing triangle indices decide
            // how these corners join. The two branches list the same four corners in different
            // order.
            if (isReverse)
            {
                positionList = new List<Vector3>()
            {
                new Vector3(beginX - trailWidth + diff*(beginX - endX), yCood, length),
                new Vector3(currentX - trailWidth, yCood, endZ+ratio*(length-endZ)),
                new Vector3(currentX + trailWidth, yCood, endZ+ratio*(length-endZ)),
                new Vector3(beginX + trailWidth + diff*(beginX - endX), yCood, length),
            };
            }
            else
            {
                positionList = new List<Vector3>()
            {
                new Vector3(currentX - trailWidth, yCood, endZ+ratio*(length-endZ)),
                new Vector3(beginX - trailWidth + diff*(beginX - endX), yCood, length),
                new Vector3(beginX + trailWidth + diff*(beginX - endX), yCood, length),
                new Vector3(currentX + trailWidth, yCood, endZ+ratio*(length-endZ)),
            };
            }
            mesh.SetVertices(positionList);

        }
    }


    /// <summary>
    /// Only Blink mode does anything here. blinkTime starts at antiBlinkTime, so the first call
    /// after TrailStart flashes at once.
    /// </summary>
    public void StatUpdate()
    {
        switch (blinkProp)
        {
            case TrailMode.Blink:
                blinkTime += Time.deltaTime;
                if (blinkTime >= antiBlinkTime)
                {
                    material.material.color = onColor;
                    material.material.DOColor(offColor, antiBlinkTime / 2);
                    // Subtracting rather than zeroing keeps the leftover time, so frame jitter
                    // does not drift the 0.2 s rhythm.
                    blinkTime -= antiBlinkTime;
                }

                break;
        }
    }

    /// <summary>
    /// Z runs opposite to the chosen clock, so the trail scrolls toward the origin as time
    /// advances. The note's flags choose that clock: seconds first, then the justice beat, else
    /// currentBeat.
    /// </summary>
    private void SetTransform()
    {
        Vector3 pos = new Vector3();
        pos.x = (endX + relX + parentLane.currentRelativeX) * GameCtrl.currentFieldScaleX - endX;
        pos.y = 0;
        if (noteProp.IgnoreScrollSpeed)
        {
            pos.z = (0 - GameCtrl.currentJusticeSec) * GameCtrl.hiSpeed;
        }else if (noteProp.IgnoreBpm)
        {
            pos.z = (0 - GameCtrl.currentJusticeBeat) * GameCtrl.hiSpeed;
        }
        else
        {
            pos.z = (0 - GameCtrl.currentBeat) * GameCtrl.hiSpeed;
        }

        transform.localPosition = pos;
    }

    public void SetDefault()
    {
        blinkProp = TrailMode.Default;
        material.material.color = offColor;
    }

    public void SetBlack()
    {
        // Finishing the running fade first stops it from overwriting the colour set just after.
        BlinkComplete();

        blinkProp = TrailMode.Black;
        material.material.color = darkColor;
    }

    public void SetHalf()
    {
        BlinkComplete();

        blinkProp = TrailMode.Half;
        material.material.color = halfColor;
    }

    public void SetBlink()
    {
        blinkProp = TrailMode.Blink;
        material.material.color = offColor;
    }

    void BlinkComplete()
    {
        if (blinkProp == TrailMode.Blink)
        {
            material.material.DOComplete();
            blinkTime -= antiBlinkTime;
        }
    }

    public void SetBlinking(bool b = true)
    {
        blinking = true;
    }

    /// <summary>
    /// Acts only when the value changes. Turning half on raises setHalf and clears blinking;
    /// turning it off raises blinking. Other code reads these flags.
    /// </summary>
    public void SetHalf(bool b)
    {
        if (halfing == b)
        {
            return;
        }

        if (halfing)
        {
            blinking = true;
        }
        else
        {
            setHalf = true;
            blinking = false;
        }

        halfing = b;
    }
}

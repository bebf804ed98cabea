/*
 * Builds a lane as a chain of points and turns each pair of neighbouring points into a
 * four-cornered mesh, either a flat strip (Render, ArtRender, GuardRender) or a sloped wall
 * (InsideWallRender, OutsideWallRender). Callers size the lane in the constructor, fill points
 * with SetPosition and the other setters, and set material, color, y and flags before rendering,
 * because those values are read when each mesh is made. Strip meshes are parented under laneMeshs,
 * so Delete removes them together; wall objects are kept on the points only.
 */
using System.Collections.Generic;
using UnityEngine;

public class Lane {
  /// <summary>
  /// Per-point data; the segment from this point to the next mostly uses this point's width, height
  /// and RenderY, and the created objects are stored here.
  /// </summary>
  public class Point {
    public GameObject MeshObject;
    public GameObject InsideWallObject;
    public GameObject OutsideWallObject;
    public Vector3 Position;
    public float Width;
    public int PointHeight;
    public bool HasFlag;
    public float RelativeX;
    public int RenderY;

    public Point(float width = 0.3f, int height = 0, bool b = false, int renderY = 0) {
      MeshObject = null;
      Position = new(0, 0, 0);
      Width = width;
      PointHeight = height;
      HasFlag = b;
      RelativeX = 0;
      // The constructor adds 2400 to the offset, while SetPosition and SetRenderY store the value
      // as given.
      RenderY = 2400 + renderY;
    }
  }

  /// <summary>アローマテリアル</summary>
  public static Material trailBorderMaterial;

  // ゲームオブジェクト系
  private Material material;  // レーンの見た目を決める
  public GameObject prefab;
  public bool isTrail;  // 譜面エディタ用。表示優先度をトレイルに応じて変更する。
  /// <summary>レーンの親オブジェクト</summary>
  public GameObject laneMeshs;
  public List<Point> points;
  public int positions;
  // 座標系
  private Color color;
  private float y;
  // ゲームの処理に関わるもの
  private string layerName;
  private bool editMode;  // 譜面エディタによって呼ばれているか否か
  private bool collider;
  private bool fieldLane;

  /// <summary>Laneのインスタンスを生成するコンストラクタ</summary>
  public Lane(int positions) {
    // Parent for every strip mesh made later; Delete destroys it.
    laneMeshs = new("LaneLine");

    this.positions = positions;
    points = new();
    color = Color.white;

    // Placeholder points of width 0.3; render loops walk 0..positions, so the list needs at least
    // that many entries.
    for (int i = 0; i < positions; ++i) {
      points.Add(new(0.3f));
    }

    layerName = "LaneLine";
  }

  public void SetMaterial(Material material) { this.material = material; }
  public void SetColor(Color color) { this.color = color; }
  public void SetName(string name) { layerName = name; }
  public void SetY(float y) { this.y = y; }
  public void SetRenderY(int index, int renderY) { points[index].RenderY = renderY; }
  public void SetRelX(int index, float relX) { points[index].RelativeX = relX; }
  /// <summary>
  /// Overwrites every field; omitted arguments reset width to 1, height to 0 and RenderY to 2400
  /// rather than keeping old values.
  /// </summary>
  public void SetPosition(int index, Vector3 position, float width = 1f, int height = 0, bool b = false, float relX = 0f, int renderY = 2400) {
    points[index].Position = position;
    points[index].Width = width;
    points[index].PointHeight = height;
    points[index].HasFlag = b;
    points[index].RelativeX = relX;
    points[index].RenderY = renderY;
  }
  public void SetEditMode(bool b = true) { editMode = b; }
  public void SetCollider(bool b = true) { collider = b; }
  public void SetFieldLane(bool b = true) { fieldLane = b; }

  public Vector3 GetPosition(int index) { return points[index].Position; }
  /// <summary>
  /// Copies every point, as the list overload below does.
  /// </summary>
  public int GetPositions(out Vector3[] poss) {
    poss = new Vector3[positions];

    for (int i = 0; i < positions; ++i) {
      poss[i] = points[i].Position;
    }

    return positions;
  }
  public List<Vector3> GetPositions() {
    List<Vector3> poss = new();

    for (int i = 0; i < positions; ++i) {
      poss.Add(points[i].Position);
    }

    return poss;
  }

  public void Delete() {
    if (laneMeshs) { Object.Destroy(laneMeshs); }
  }

  public void Render() {
    for (int i = 0; i < positions - 1; ++i) { // 分割線を描く
      // Zero width marks a gap; negative heights are shown only in edit mode.
      if (points[i].Width == 0f) { continue; }
      if (points[i].PointHeight < 0 && !editMode) { continue; }

      float z1, z2, x1, x2;
      if (points[i].Position.z < points[i + 1].Position.z) {
        z1 = points[i].Position.z;
        z2 = points[i + 1].Position.z;
        x1 = points[i].Position.x;
        x2 = points[i + 1].Position.x;
      } else {
        if (fieldLane) { continue; } // フィールドレーンの場合はレーンを描かない
        (z1, z2) = (points[i + 1].Position.z, points[i].Position.z);
        (x1, x2) = (points[i + 1].Position.x, points[i].Position.x);
      }

      List<Vector3> vertices;
      // A segment with no z extent would give a flat-lined quad, so it becomes a band across x: x
      // 1 to 3 at z 5 with widths 0.4 spans x 0.8..3.2 and z 4.8..5.2, or z 4.98..5.02 in edit
      // mode.
      if (z1 == z2 && points[i].Width > 0f) {
        //できるだけやっつけで済ます…
        if (editMode) {
          z1 = points[i].Position.z - points[i].Width / 20;
          z2 = points[i].Position.z + points[i + 1].Width / 20;
        } else {
          z1 = points[i].Position.z - points[i].Width / 2;
          z2 = points[i].Position.z + points[i + 1].Width / 2;
        }

        float xmin = Mathf.Min(x1, x2);
        float xmax = Mathf.Max(x1, x2);

        vertices = new() {
          new(xmin - points[i].Width / 2, this.y, z1),
          new(xmin - points[i].Width / 2, this.y, z2),
          new(xmax + points[i].Width / 2, this.y, z2),
          new(xmax + points[i].Width / 2, this.y, z1)
        };
      }
      else {
        // Trapezoid whose near edge uses point i's width and far edge point i+1's width, each
        // centred on its x.
        vertices = new() {
          new(x1 - points[i].Width / 2, this.y, z1),
          new(x2 - points[i + 1].Width / 2, this.y, z2),
          new(x2 + points[i + 1].Width / 2, this.y, z2),
          new(x1 + points[i].Width / 2, this.y, z1)
        };
      }

      points[i].MeshObject = CreateMesh(vertices, points[i].PointHeight, points[i].RenderY);
      points[i].MeshObject.transform.parent = laneMeshs.transform;
    }
  }

  /// <summary>レーン外の見た目を決める、ほぼ値を引数にとるだけのRenderメソッド</summary>
  public void ArtRender() {
    // Unlike Render, keeps backward segments and negative heights, and uses point i's width at
    // both ends, so each strip has even width.
    for (int i = 0; i < positions - 1; ++i) { // 分割線を描く
      float z1, z2, x1, x2;
      if (points[i].Position.z < points[i + 1].Position.z) {
        z1 = points[i].Position.z;
        z2 = points[i + 1].Position.z;
        x1 = points[i].Position.x;
        x2 = points[i + 1].Position.x;
      } else {
        (z1, z2) = (points[i + 1].Position.z, points[i].Position.z);
        (x1, x2) = (points[i + 1].Position.x, points[i].Position.x);
      }

      if (points[i].Width == 0f) { continue; }

      List<Vector3> vertices;
      if (z1 == z2 && points[i].Width > 0f
      ) {
        z1 = points[i].Position.z - points[i].Width / 2;
        z2 = points[i].Position.z + points[i].Width / 2;

        float xmin = Mathf.Min(x1, x2);
        float xmax = Mathf.Max(x1, x2);

        vertices = new() {
          new(xmin - points[i].Width / 2, this.y, z1),
          new(xmin - points[i].Width / 2, this.y, z2),
          new(xmax + points[i].Width / 2, this.y, z2),
          new(xmax + points[i].Width / 2, this.y, z1)
        };
      } else {
        vertices = new() {
          new(x1 - points[i].Width / 2, this.y, z1),
          new(x2 - points[i].Width / 2, this.y, z2),
          new(x2 + points[i].Width / 2, this.y, z2),
          new(x1 + points[i].Width / 2, this.y, z1)
        };
      }

      points[i].MeshObject = CreateMesh(vertices, points[i].PointHeight, points[i].RenderY);
      points[i].MeshObject.transform.parent = laneMeshs.transform;
    }
  }

  /// <summary>壁(内寄り)を描くメソッド</summary>
  public void InsideWallRender(float upperX = 0f) {
    for (int i = 0; i < positions - 1; ++i) {
      float z1 = points[i].Position.z;
      float z2 = points[i + 1].Position.z;
      float x1 = points[i].Position.x;
      float x2 = points[i + 1].Position.x;

      // Only forward segments with width and non-negative height get a wall, rising from y 0 to
      // this.y, shifted by upperX at the top.
      if (z1 > z2) { continue; }
      if (points[i].Width == 0f) { continue; }
      if (points[i].PointHeight < 0) { continue; }

      List<Vector3> vertices = new() {
        new(x1, 0, z1),
        new(x1 + upperX, this.y, z1),
        new(x2 + upperX, this.y, z2),
        new(x2, 0, z2)
      };

      // CreateWallMesh names the object from layerName, so it is swapped for the call and restored
      // for later strips.
      string tempLayerName = layerName;
      layerName = "InsideWall";
      // Negated height becomes the sorting order; the render queue is a fixed offset of -10.
      points[i].InsideWallObject = CreateWallMesh(vertices, -1 * points[i].PointHeight, -10);
      layerName = tempLayerName;
    }
  }

  /// <summary>壁(外寄り)を描くメソッド</summary>
  public void OutsideWallRender(float upperX = 0f) {
    for (int i = 0; i < positions - 1; ++i) {
      float z1, z2, x1, x2;
      float tz1 = points[i].Position.z;
      float tz2 = points[i + 1].Position.z;
      float tx1 = points[i].Position.x;
      float tx2 = points[i + 1].Position.x;

      if (tz1 > tz2) { continue; }
      if (points[i].Width == 0f) { continue; }
      if (points[i].PointHeight < 0) { continue; }

      (z1, z2) = (tz2, tz1);
      (x1, x2) = (tx2, tx1);

      // Same filter as the inside wall, but the swapped ends reverse the corner order, which flips
      // the winding and so the side the face shows.
      List<Vector3> vertices = new() {
        new(x1, 0, z1),
        new(x1 + upperX, this.y, z1),
        new(x2 + upperX, this.y, z2),
        new(x2, 0, z2)
      };

      string tempLayerName = layerName;
      layerName = "OutsideWall";
      points[i].OutsideWallObject = CreateWallMesh(vertices, -1 * points[i].PointHeight, -10);
      layerName = tempLayerName;
    }
  }

  public void GuardRender() {
    for (int i = 0; i < positions - 1; ++i) { // 分割線を描く
      if (points[i].Width == 0f) { continue; }
      if (points[i].PointHeight < 0 && !editMode) { continue; }

      float z1 = points[i].Position.z;
      float z2 = points[i + 1].Position.z;
      float x1 = points[i].Position.x;
      float x2 = points[i + 1].Position.x;

      // Only segments with z extent are drawn, and Width is a signed offset: Width -0.5 at x 3
      // spans x 2..3, while +0.5 spans 3..4.
      if (z1 != z2) {
        float x1mod = 0f;
        float x2mod = 0f;
        if (points[i].Width < 0f) { x1mod = points[i].Width; }
        else if (points[i].Width > 0f) { x2mod = points[i].Width; }
        List<Vector3> vertices = new() {
          new(x1 + x1mod * 2, this.y, z1),
          new(x2 + x1mod * 2, this.y, z2),
          new(x2 + x2mod * 2, this.y, z2),
          new(x1 + x2mod * 2, this.y, z1)
        };

        points[i].MeshObject = CreateMesh(vertices, points[i].PointHeight, points[i].RenderY);
        points[i].MeshObject.transform.parent = laneMeshs.transform;
      }
    }
  }

  /// <summary>レーンを生成するユーティリティメソッド</summary>
  private GameObject CreateMesh(List<Vector3> vertices, int y, int renderY) {
    // Uses the current layerName as name and sorting layer, and the height argument as sorting
    // order.
    GameObject gameObject = new(layerName);
    gameObject.AddComponent<MeshFilter>();
    Mesh mesh = gameObject.GetComponent<MeshFilter>().mesh;
    MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();

    // Trail meshes get the lane material plus the shared border material and keep the default
    // render queue; other meshes take theirs from RenderY.
    if (isTrail) {
      meshRenderer.materials = new Material[2] { material, trailBorderMaterial };
      meshRenderer.materials[0].color = color;
    } else {
      meshRenderer.material = material;
      // In edit mode negative heights get alpha 37 of 255; outside it, height -2 (reachable
      // through ArtRender) gets fixed light grey.
      if (editMode && y < 0) {
        meshRenderer.material.color = new Color32(
          (byte)(color.r * 255), (byte)(color.g * 255), (byte)(color.b * 255), 37
        );
      } else if (y == -2) {
        meshRenderer.material.color = new(0.9f, 0.9f, 0.9f, 0.9f);
      } else {
        meshRenderer.material.color = color;
      }

      meshRenderer.material.renderQueue = KANGEKI.RQ_LANE_BASE + renderY;
    }

    meshRenderer.sortingLayerName = layerName;
    meshRenderer.sortingOrder = y;

    mesh.SetVertices(vertices);
    mesh.SetTriangles(KANGEKI.TRIANGLES, 0);
    mesh.SetUVs(0, KANGEKI.UV_DEFAULT);
    mesh.RecalculateNormals();

    // Only strips get a collider, and only after SetCollider.
    if (collider) { gameObject.AddComponent<MeshCollider>(); }

    return gameObject;
  }

  /// <summary>内壁・外壁を作成するユーティリティメソッド</summary>
  private GameObject CreateWallMesh(List<Vector3> vertices, int y, int renderY) {
    // The prefab must already carry a MeshFilter and MeshRenderer; walls use the FieldWall sorting
    // layer, with layerName only naming the object.
    GameObject gameObject = Object.Instantiate(prefab);
    gameObject.name = layerName;
    Mesh mesh = gameObject.GetComponent<MeshFilter>().mesh;
    MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();

    meshRenderer.material.color = color;
    meshRenderer.material.renderQueue = KANGEKI.RQ_LANE_BASE + renderY;
    meshRenderer.sortingLayerName = "FieldWall";
    meshRenderer.sortingOrder = y;

    mesh.SetVertices(vertices);
    mesh.SetTriangles(KANGEKI.TRIANGLES, 0);
    mesh.SetUVs(0, KANGEKI.UV_DEFAULT);
    mesh.RecalculateNormals();

    return gameObject;
  }
}

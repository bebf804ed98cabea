using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A reference image laid on the field. At size 100 one pixel spans one x unit across and one tick along
/// the field; height scales the length only. The image starts at z and is centred on x.
/// </summary>
public class Trace : MonoBehaviour
{
    public RawImage image;

    public System.Guid id;
    public string path;
    public bool locked = false;
    public bool view = true;
    public int z;
    public int x;
    public int size = 100;
    public int height = 100;
    public int alpha = 100;

    int dragZ;
    int dragX;

    /// <summary>
    /// Places the image at the z the camera is looking at.
    /// </summary>
    public void Init(Camera camera, Texture tex, string path, System.Guid id)
    {
        this.id = id;
        z = Mathf.Max(0, Mathf.FloorToInt(camera.transform.position.z / KANGEKI.EDIT_ZZ));
        x = 0;
        Reload(tex, path);
    }

    public void Reload(Texture tex, string path)
    {
        this.path = path;
        name = Path.GetFileName(path);
        image.texture = tex;
        UpdateView();
    }

    public void Delete()
    {
        Destroy(gameObject);
    }

    float Width()
    {
        return image.texture.width * size / 100f;
    }

    float Length()
    {
        return image.texture.height * size / 100f * height / 100f;
    }

    /// <summary>
    /// Whether the cell (z, x) lies on the shown image.
    /// </summary>
    public bool Isin(int z, int x)
    {
        return view && this.z <= z && z <= this.z + Length() && Mathf.Abs(x - this.x) <= Width() / 2;
    }

    public JTrace GetJTrace()
    {
        JTrace jt = new JTrace();
        jt.DepthZ = z;
        jt.PositionX = x;
        jt.size = size;
        jt.height = height;
        jt.alpha = alpha;
        jt.path = path;
        jt.locked = locked;
        jt.view = view;
        return jt;
    }

    public void SetJTrace(JTrace jt)
    {
        z = jt.DepthZ;
        x = jt.PositionX;
        size = jt.size;
        height = jt.height;
        alpha = jt.alpha;
        path = jt.path;
        locked = jt.locked;
        view = jt.view;
        UpdateView();
    }

    public void UpdateView()
    {
        image.enabled = view;
        image.color = new Color(1f, 1f, 1f, alpha / 100f);
        image.GetComponent<RectTransform>().sizeDelta = new Vector2(Width(), Length());
        transform.position = Field.GetPosition(z + dragZ + Length() / 2, (float)(x + dragX), 0);
    }

    public void DragBegin()
    {
        dragZ = 0;
        dragX = 0;
        UpdateView();
    }

    /// <summary>
    /// dz and dx are the whole way from where the drag began; the image follows until DragEnd keeps it.
    /// </summary>
    public void DragUpdate(int dz, int dx)
    {
        dragZ = dz;
        dragX = dx;
        UpdateView();
    }

    public void DragEnd()
    {
        z += dragZ;
        x += dragX;
        dragZ = 0;
        dragX = 0;
        UpdateView();
    }
}

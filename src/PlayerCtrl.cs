/*
 * Moves the player character along the horizontal axis each frame and drives its animations.
 * InitModel swaps the bundled model for a random VRM file when one loads, then stores its Animator
 * in a static field, so the static animation helpers act on whichever model loaded last.
 * ManualUpdate reads a lever device, a touch slider or the chosen control mode into inputX, then
 * limits it by the field's guard edges to get the actual position. The static playerX and input
 * values let other code read the position without a reference to this component.
 */
using System.IO;
using TMPro;
using UniVRM10;
using UnityEngine;
using UnityEngine.UI;
using static KANGEKI;

public class PlayerCtrl : MonoBehaviour
{
    [SerializeField] private GameCtrl gameCtrl;
    [SerializeField] private InputCtrl inputCtrl;
    [SerializeField] GameObject unityChan, mouseModeObj;
    [SerializeField] Transform inputLine;
    [SerializeField] Slider virtualSlider;
    [SerializeField] ParticleSystem hitEffect;
    [SerializeField] RuntimeAnimatorController animateCtrl;
    [SerializeField] AnimationClip[] faceAnime;
    [SerializeField] TextMeshProUGUI readyText;
    private Transform playerTransform;
    public float speed;
    /// <summary>
    /// Static, so each is shared by every instance and is written by ManualUpdate.
    /// </summary>
    public static float playerX = 0f, playerXtwo = 0f;
    public static float defaultMinX, defaultMaxX;
    /// <summary>
    /// inputX is in world units; inputXtwo is scaled so that defaultMaxX is 1; inputXone is scaled
    /// to run from 0 at defaultMinX to 1 at defaultMaxX.
    /// </summary>
    public static float inputX = 0f, inputXone = 0f, inputXtwo = 0f;
    private static Animator CharaAnime;
    private static Vector3 vectCamDef = new Vector3(0, 0.5f, 1000), vectCamTwo = new Vector3(0, 2, -1000);
    public bool mouseLock;
    public bool defaultModel = false;
    public bool ready = false;

    /// <summary>
    /// Picks one .vrm file at random from any depth under playerModelDirectory. If there is none,
    /// or loading throws, the bundled model stays and defaultModel is true. ready becomes true only
    /// at the end, after CharaAnime has been set.
    /// </summary>
    public async void InitModel()
    {
        readyText.text = "";

        string[] files = Directory.GetFiles( playerModelDirectory , "*.vrm", SearchOption.AllDirectories);

        if (files.Length == 0) 
        {
            defaultModel = true;
        }
        else
        {
            string vrmPath = files[RandIndex(files.Length)];

            readyText.text = "Exists " + Path.GetFileName(vrmPath);

            try
            {
                await VrmLoader.LoadPathAsync(vrmPath, true, VrmLoadMode.Generate, true, null, null, new VrmLoadCallbacks());
                readyText.text = $"Load VRM success.";

                // The loaded model is looked up by the object name "VRM1" and reparented under the
                // player with zero local offset. The old model is destroyed only after a load
                // succeeds.
                var unityObj = GameObject.Find("VRM1");
                var newModel = unityObj.GetComponent<Transform>();
                newModel.parent = playerTransform;
                newModel.localPosition = Vector3.zero;
                Destroy(unityChan);
                unityChan = unityObj;
                SetLayer(unityChan,13);

                var anime = unityChan.GetComponent<Animator>();
                anime.runtimeAnimatorController = animateCtrl;
                defaultModel = false;
            }
            catch (System.Exception e)
            {
                readyText.color = COLOR_NOTE_RED;
                readyText.text = $"Error {e.Message}";

                defaultModel = true;
            }
        }

        CharaAnime = unityChan.GetComponent<Animator>();
        // The scale is multiplied, not assigned, so each run compounds it on the current model.
        unityChan.transform.localScale *= PLAYER_SCALE;

        ready = true;
    }

    /// <summary>
    /// Recurses through the whole child hierarchy unless needSetChildren is false; a null object is
    /// ignored.
    /// </summary>
    public void SetLayer(GameObject gameObject, int layerNo, bool needSetChildren = true)
    {
        if (gameObject == null) return;
        gameObject.layer = layerNo;
        if (!needSetChildren) { return; }
        foreach (Transform obj in gameObject.transform)
        {
            SetLayer(obj.gameObject, layerNo, needSetChildren);
        }
    }

    public void Init()
    {
        // Bounds are symmetric about zero, which ToTwo and ToOne depend on. This must run before
        // ManualUpdate, since ToTwo divides by defaultMaxX.
        defaultMaxX = FIELD_GLOBAL_WIDTH * 2.304f;
        defaultMinX = -defaultMaxX;
    }

    async void Start()
    {
        ready = false;
        playerTransform = transform;
        // InitModel is not awaited, so LockAtForward and MouseMode run on whichever model is
        // present before the VRM finishes loading.
        InitModel();
        LockAtForward();

        MouseMode(GameCtrl.options.Control == PlayOptions.ControlMode.Mouse);
    }

    public void Activate(bool b)
    {
        gameObject.SetActive(b);
    }

    /// <summary>
    /// On iOS the cursor is left as it is. Outside the Ready and Play phases the lock is always
    /// turned off.
    /// </summary>
    public void MouseMode(bool b)
    {
        if (iosMode)
        {
            return;
        }
        if (GameCtrl.phase != GameCtrl.GamePhase.Ready && GameCtrl.phase != GameCtrl.GamePhase.Play)
        {
            b = false;
        }
        mouseLock = b;
        mouseModeObj.SetActive(false);
        if (b)
        {
            Cursor.lockState = CursorLockMode.Confined;
            Cursor.visible = false;
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }

    static public void DefaultMouseMode()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    /// <summary>
    /// A connected device takes priority, then the iOS slider, then the configured control mode.
    /// Only the last branch clamps a position before deriving the two scaled values from it.
    /// </summary>
    public void ManualUpdate()
    {
        float prevInputX = inputX;
        if (inputCtrl.reader.foundDevice)
        {
            inputXtwo = InputCtrl.lever;
            // Maps the lever so that -1 gives 0, 0 gives 0.5 and 1 gives 1.
            inputXone = (inputXtwo + 1f) / 2f;
            inputX = Mathf.Clamp(inputXtwo * GameCtrl.globalWidth / 2, defaultMinX, defaultMaxX);
        }
        else if (iosMode)
        {

            inputXtwo = virtualSlider.value;
            inputXone = (inputXtwo + 1f) / 2;
            inputX = Mathf.Clamp(inputXtwo * GameCtrl.globalWidth, defaultMinX, defaultMaxX);
        }
        else
        {
            switch (GameCtrl.options.Control)
            {
                case PlayOptions.ControlMode.Mouse:
                    {
                        if (mouseLock)
                        {
                            // The mouse delta is added to the previous frame's inputX, so the
                            // position accumulates rather than following the absolute cursor.
                            prevInputX += Input.GetAxis("Mouse X") * GameCtrl.options.HitScale * 0.2f;
                        }
                        if (Input.GetKeyDown(KeyCode.Escape))
                        {
                            // Escape toggles the lock. MouseMode may still refuse to lock,
                            // depending on the game phase.
                            MouseMode(mouseLock ? false : true);
                        }
                        break;
                    }
                case PlayOptions.ControlMode.Lane:
                    {
                        // Negative beats are clamped to 0 so the lane lookup is never given a time
                        // before the start.
                        prevInputX = gameCtrl.GetLaneX(GameCtrl.LANE_PLAYER, Mathf.Max(0, GameCtrl.currentJusticeBeat), false);
                        break;
                    }
                case PlayOptions.ControlMode.Center:
                default:
                    {
                        prevInputX = (GameCtrl.currentFieldLeft + GameCtrl.currentFieldRight) / 2;
                        break;
                    }
            }

            inputX = Mathf.Clamp(prevInputX, defaultMinX, defaultMaxX);
            inputXtwo = ToTwo(inputX);
            inputXone = ToOne(inputX);
        }
        inputLine.localPosition = new Vector3(inputX, 0.1f, 0);
        
        Vector3 prevPosition = playerTransform.position;

        // The line at inputLine shows the raw input, while the character is placed at the guarded
        // value, so the two can differ.
        prevPosition.x = ValidGard(inputX);
        playerTransform.position = prevPosition;

        playerX = prevPosition.x;
        playerXtwo = ToTwo(playerX);

        if (Input.GetKey(KeyCode.T))
        {
            Debug.Log($"inputX[{inputX}] intputXtwo[{inputXtwo}] inputXone[{inputXone}] playerX[{playerX}] defaultMinX[{defaultMinX}] defaultMaxX[{defaultMaxX}]");
        }
        // Debug hotkeys, active only while autoButton is set.
        if (GameCtrl.autoButton)
        {
            if (Input.GetKeyDown(KeyCode.R))
            {
                DefaultAnimateParam();
            }
            else if (Input.GetKeyDown(KeyCode.F))
            {
                SetMotionSpeed(0.02f);
            }
            else if (Input.GetKeyDown(KeyCode.W))
            {
                LockAtForward();
            }
            else if (Input.GetKeyDown(KeyCode.S))
            {
                LockAtReverse();
            }
        }
    }

    /// <summary>
    /// For example, with defaultMaxX 10 and a value of 5, ToTwo gives 0.5 and ToOne gives 0.75.
    /// </summary>
    static public float ToTwo(float value) { return value / defaultMaxX; }
    static public float ToOne(float value) { return (ToTwo(value) + 1) / 2; }

    float GetMousePositionX()
    {
        Vector3 position = Input.mousePosition;
        return Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, 10)).x;
    }

    /// <summary>
    /// A set guard flag blocks movement past that edge. With both flags set, equal edges pin the
    /// player to that point, edges where left is greater than right impose no limit, and otherwise
    /// the value is clamped. For example, with left -2 and right 3, a value of 5 becomes 3.
    /// </summary>
    float ValidGard(float value)
    {
        if (GameCtrl.currentFieldLeftGard)
        {
            if (GameCtrl.currentFieldRightGard)
            {
                if (GameCtrl.currentFieldLeft == GameCtrl.currentFieldRight) { return GameCtrl.currentFieldLeft; }
                if (GameCtrl.currentFieldLeft > GameCtrl.currentFieldRight) { return value; }
                return Mathf.Clamp(value, GameCtrl.currentFieldLeft, GameCtrl.currentFieldRight);
            }
            else
            {
                return Mathf.Max(GameCtrl.currentFieldLeft, value);
            }
        }
        else
        {
            if (GameCtrl.currentFieldRightGard)
            {
                return Mathf.Min(GameCtrl.currentFieldRight, value);
            }
        }
        return value;
    }

    static public float GetPlayerX() { return playerX; }
    /// <summary>
    /// Only the magnitude counts. A magnitude of 1 or more selects Running, above 0.5 selects
    /// Jogging, and 0.5 or less (including 0.5 exactly) selects Walking. Exactly one of the three
    /// flags is ever true.
    /// </summary>
    public static void SetAnimateSpeed(float speed)
    {
        float _speed = Mathf.Abs(speed);
        if (_speed >= 1)
        {
            CharaAnime.SetBool("Running", true);
            CharaAnime.SetBool("Jogging", false);
            CharaAnime.SetBool("Walking", false);
        }
        else if (_speed > 0.5f)
        {
            CharaAnime.SetBool("Running", false);
            CharaAnime.SetBool("Jogging", true);
            CharaAnime.SetBool("Walking", false);
        }
        else
        {
            CharaAnime.SetBool("Running", false);
            CharaAnime.SetBool("Jogging", false);
            CharaAnime.SetBool("Walking", true);
        }
    }
    public static void SetMotionSpeed(float speed) { CharaAnime.speed = speed; }

    /// <summary>
    /// Face clips play only on the bundled model. Index 1 is shared by damage, lose and the sad
    /// face, index 2 is for a win and index 0 is the default face.
    /// </summary>
    public void PlayDamageReaction() { DefaultAnimateParam(); CharaAnime.SetTrigger("Hp0"); if (defaultModel) CharaAnime.Play(faceAnime[1].name); }
    public void Lose()
    {
        DefaultAnimateParam();
        // When Scorer.isZombie is set, the character keeps facing forward and skips the Lose
        // trigger, but the face still changes.
        if (!Scorer.isZombie)
        {
            LockAtReverse();
            CharaAnime.SetTrigger("Lose");
        }
        if (defaultModel) CharaAnime.Play(faceAnime[1].name);
    }
    public void Win() { DefaultAnimateParam(); LockAtReverse(); CharaAnime.SetTrigger("Win"); if (defaultModel) CharaAnime.Play(faceAnime[2].name); }
    public void DefaultFace() { if (defaultModel) CharaAnime.Play(faceAnime[0].name);  }
    public void SadFace() { if (defaultModel) CharaAnime.Play(faceAnime[1].name); }

    /// <summary>
    /// Turns the model toward a point far along z, one in front and one behind, giving a stable
    /// facing that does not depend on the camera.
    /// </summary>
    public void LockAtForward() { unityChan.transform.LookAt(vectCamDef); }
    public void LockAtReverse() { unityChan.transform.LookAt(vectCamTwo); }

    /// <summary>
    /// Resets to the running state at normal playback speed. The reaction methods call it first so
    /// that a slowed animator does not stall their triggers.
    /// </summary>
    private void DefaultAnimateParam()
    {
        SetAnimateSpeed(1);
        SetMotionSpeed(1);
    }
    public void HitEffectStart()
    {
        CharaAnime.SetTrigger("Damage");
        hitEffect.Play();
    }
}

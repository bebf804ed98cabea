/*
 * Maps a sound name to one of the clips assigned in the Inspector, with one set of names ending in
 * "-1" and another ending in "-2".
 */
using UnityEngine;

public class NotesSoundManager : MonoBehaviour
{

    //SEはここから足して
    [SerializeField] AudioClip mute;
    [SerializeField] AudioClip macaron_1;
    [SerializeField] AudioClip macaronGeki_1;
    [SerializeField] AudioClip macaronEX_1;
    [SerializeField] AudioClip hold_1;
    [SerializeField] AudioClip holdEnd_1;
    [SerializeField] AudioClip left_1;
    [SerializeField] AudioClip leftEX_1;
    [SerializeField] AudioClip right_1;
    [SerializeField] AudioClip rightEX_1;
    [SerializeField] AudioClip flick_1;
    [SerializeField] AudioClip pudding_1;
    [SerializeField] AudioClip dodge_1;
    [SerializeField] AudioClip damage_1;
    [SerializeField] AudioClip laser_1;

    [SerializeField] AudioClip tick_1;
    [SerializeField] AudioClip clap_1;
    //パドル側
    [SerializeField] AudioClip macaron_2;
    [SerializeField] AudioClip macaronGeki_2;
    [SerializeField] AudioClip macaronEX_2;
    [SerializeField] AudioClip hold_2;
    [SerializeField] AudioClip holdEnd_2;
    [SerializeField] AudioClip side_2;
    [SerializeField] AudioClip sideEX_2;
    [SerializeField] AudioClip flickLeft_2;
    [SerializeField] AudioClip flickRight_2;

    [SerializeField] AudioClip pudding_2;
    [SerializeField] AudioClip dodge_2;
    [SerializeField] AudioClip graze_2;
    [SerializeField] AudioClip damage_2;
    [SerializeField] AudioClip laser_2;

    [SerializeField] AudioClip tick_2;
    [SerializeField] AudioClip clap_2;
    [SerializeField] AudioClip clap_3;

    /// <summary>
    /// ノーツサウンドに使うクリップを返す。
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    public AudioClip GetClip(string target)
    {
        switch (target)
        {
            //ここから
            case "Macaron-1":
                return macaron_1;

            case "MacaronGeki-1":
                return macaronGeki_1;

            case "MacaronEX-1":
                return macaronEX_1;

            case "Hold-1":
                return hold_1;

            case "HoldEnd-1":
                return holdEnd_1;

            case "Left-1":
                return left_1;

            case "LeftEX-1":
                return leftEX_1;

            case "Right-1":
                return right_1;

            case "RightEX-1":
                return rightEX_1;

            case "Flick-1":
                return flick_1;

            // The direction is ignored on the "-1" side: both flick directions play the same clip,
            // while the "-2" side has one clip for each direction.
            case "FlickLeft-1":
                return flick_1;

            case "FlickRight-1":
                return flick_1;

            case "Dodge-1":
                return dodge_1;

            // On the "-1" side Graze reuses the Dodge clip; the "-2" side has its own graze_2.
            case "Graze-1":
                return dodge_1;

            case "Damage-1":
                return damage_1;

            case "Laser-1":
                return laser_1;

            case "Pudding-1":
                return pudding_1;

            case "Tick-1":
                return tick_1;

            case "Clap-1":
                return clap_1;

            //ここから
            case "Macaron-2":
                return macaron_2;
           
            case "MacaronGeki-2":
                return macaronGeki_2;

            case "MacaronEX-2":
                return macaronEX_2;

            case "Hold-2":
                return hold_2;

            case "HoldEnd-2":
                return holdEnd_2;

            // On the "-2" side Left, Right and Side all share side_2, and their EX forms share
            // sideEX_2.
            case "Left-2":
                return side_2;

            case "LeftEX-2":
                return sideEX_2;

            case "Right-2":
                return side_2;

            case "RightEX-2":
                return sideEX_2;

            case "Side-2":
                return side_2;

            case "SideEX-2":
                return sideEX_2;

            case "FlickLeft-2":
                return flickLeft_2;

            case "FlickRight-2":
                return flickRight_2;

            case "Dodge-2":
                return dodge_2;

            case "Graze-2":
                return graze_2;

            case "Damage-2":
                return damage_2;

            case "Laser-2":
                return laser_2;

            case "Pudding-2":
                return pudding_2;

            case "Tick-2":
                return tick_2;

            case "Clap-2":
                return clap_2;

            case "Clap-3":
                return clap_3;

            case "Mute":
                return mute;

            // Unknown names resolve to the silent clip, so callers get it rather than an error for
            // names not listed above.
            default:
                return mute;
        }
    }
}

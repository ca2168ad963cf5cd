/*
 * Holds Sprite fields in pairs, a plain one and an _l one, with no logic of its own; nothing in
 * this class sets or checks them.
 */
using UnityEngine;

/// <summary>
/// The thumbnails of the skins (s_) and backgrounds (b_); the _l one is shown while locked.
/// </summary>
public class UnlockImages : MonoBehaviour {

    /// <summary>
    /// Adding an entry means declaring both fields of its pair; a field left unassigned stays null,
    /// and nothing here guards against that.
    /// </summary>
    public Sprite s_blue_l, s_blue;
    public Sprite s_red_l, s_red;
    public Sprite s_green_l, s_green;
    public Sprite s_cyan_l, s_cyan;
    public Sprite s_purple_l, s_purple;
    public Sprite s_yellow_l, s_yellow;
    public Sprite s_firy_l, s_firy;
    public Sprite s_icy_l, s_icy;
    public Sprite s_disco_l, s_disco;
    public Sprite s_yingyang_l, s_yingyang;
    public Sprite s_bones_l, s_bones;
    public Sprite s_bloody_l, s_bloody;
    public Sprite s_ghostly_l, s_ghostly;
    public Sprite s_rainbow_l, s_rainbow;
    public Sprite s_blingking_l, s_blingking;
    public Sprite s_icequeen_l, s_icequeen;
    public Sprite s_zeus_l, s_zeus;

    public Sprite b_landscape_l, b_landscape;
    public Sprite b_white_l, b_white;
    public Sprite b_blue_l, b_blue;
    public Sprite b_red_l, b_red;
    public Sprite b_green_l, b_green;
    public Sprite b_purple_l, b_purple;
    public Sprite b_yellow_l, b_yellow;
    public Sprite b_firy_l, b_firy;
    public Sprite b_icy_l, b_icy;
    public Sprite b_mario_l, b_mario;
}

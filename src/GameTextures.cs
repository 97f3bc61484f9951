/*
 * Holds board objects, skybox textures and eight textures per piece type, all assigned in the
 * inspector, and exposes them through the static instance field.
 */
using UnityEngine;
using System;
[Serializable]
public class GameTextures : MonoBehaviour {
    public static GameTextures instance;
    public GameObject board_1;
    public GameObject board_2;
    public GameObject board_3;
    public GameObject board_4;
    public Texture2D skybox_1;
    public Texture2D skybox_2;
    public Texture2D skybox_3;
    public Texture2D skybox_4;
    public Texture2D skybox_5;
    public Texture2D bishop_1;
    public Texture2D bishop_2;
    public Texture2D bishop_3;
    public Texture2D bishop_4;
    public Texture2D bishop_5;
    public Texture2D bishop_6;
    public Texture2D bishop_7;
    public Texture2D bishop_8;
    public Texture2D king_1;
    public Texture2D king_2;
    public Texture2D king_3;
    public Texture2D king_4;
    public Texture2D king_5;
    public Texture2D king_6;
    public Texture2D king_7;
    public Texture2D king_8;
    public Texture2D knight_1;
    public Texture2D knight_2;
    public Texture2D knight_3;
    public Texture2D knight_4;
    public Texture2D knight_5;
    public Texture2D knight_6;
    public Texture2D knight_7;
    public Texture2D knight_8;
    public Texture2D pawn_1;
    public Texture2D pawn_2;
    public Texture2D pawn_3;
    public Texture2D pawn_4;
    public Texture2D pawn_5;
    public Texture2D pawn_6;
    public Texture2D pawn_7;
    public Texture2D pawn_8;
    public Texture2D rook_1;
    public Texture2D rook_2;
    public Texture2D rook_3;
    public Texture2D rook_4;
    public Texture2D rook_5;
    public Texture2D rook_6;
    public Texture2D rook_7;
    public Texture2D rook_8;
    public Texture2D queen_1;
    public Texture2D queen_2;
    public Texture2D queen_3;
    public Texture2D queen_4;
    public Texture2D queen_5;
    public Texture2D queen_6;
    public Texture2D queen_7;
    public Texture2D queen_8;
    public void Awake() {
        // The component registers itself only when bishop_1 is assigned. A component without
        // textures leaves instance unchanged, and if several are assigned, the last one to wake up
        // wins.
        if (bishop_1 != null) instance = this;
        Board.Log("gametextures awoke.");
    }
}

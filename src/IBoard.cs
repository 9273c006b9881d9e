/*
 * Contract a tile calls to read the grid, select cells and submit moves.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IBoard {
    Pai[,] GetBoard();
    void SetSelection(int x, int y);
    void TestMove(List<Pai> pais, bool vertical, Vector2 delta);
}

/*
 * A draggable, clickable tile on a grid, holding a type index that picks its sprite. When a drag
 * starts, the first movement sets the axis, and the tile collects the run of tiles in its row or
 * column up to type 34 cells. It moves them together by the pointer's total movement, limited by
 * the type 34 cells it counts in each direction. When the drag ends, it hands the tiles, the axis
 * and the limited offset to the board's TestMove and puts them back at their rest positions. A
 * click outside a drag asks the board to select the cell, and the board can grey the tile with
 * Select.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class Pai : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler {
    // Start is called before the first frame update
    void Start()
    {
        // This is the shared event system's threshold, so every tile's Start sets the same global
        // value of 20 pixels.
        EventSystem.current.pixelDragThreshold = 20;
        // With a unit width of 88 the tile grows by 4/3, so a scale of 1 becomes about 1.333.
        if (Game.UnitWidth == 88) {
            transform.localScale = transform.localScale * 4 / 3;
        }
    }
    /// <summary>
    /// Stays -1 until SetPaiType receives an index within typeSprites, and the `&lt; 34` checks
    /// treat -1 as an ordinary tile.
    /// </summary>
    private int PaiType = -1;
    public Sprite[] typeSprites;
    public GameObject imageObject;

    public IBoard motherboard = null;
    /// <summary>
    /// Cached by the first SetPaiType call. ShakeImage, Select and Unselect use it, so they depend
    /// on SetPaiType having run.
    /// </summary>
    private Image image = null;
    /// <summary>
    /// Sum of pointer movement since this drag began. It is zeroed at the start and end of a drag.
    /// </summary>
    private Vector2 deltaValue = Vector2.zero;
    public Material imageGrey;

    //position of gameobject in board
    public int X; 
    public int Y;
    
    public bool Selected = false;
    public override string ToString()
    {
        return string.Format("[{0}]({1},{2}) ", PaiType, X, Y);
    }
    public void SetPaiType(int index) {
        if (image == null) {
            image = imageObject.GetComponents<Image>()[0];
        }
        // An index past the sprite array leaves the type and sprite unchanged, but the sibling
        // order below is still set.
        if (typeSprites.Length > index)
        {
            this.PaiType = index;
            image.sprite = this.typeSprites[index];
        }
		if (index==34) {
            // In Unity UI, earlier siblings draw beneath later ones, so type 34 tiles sink under
            // the rest while other types rise to the top.
            transform.SetAsFirstSibling(); //have to be back of any paia to avoid mouse interaction
		} else {
            transform.SetAsLastSibling();
		}
        
    }

    public int GetPaiType() {
        return this.PaiType;
    }

    public float damageTime = 1.0f;
    public float shakeRange = 20;

    public void ShakePai() {
        StartCoroutine(ShakeImage());
    }

    IEnumerator ShakeImage()
    {
        float elapsed = 0.0f;
        Quaternion originalRotation = image.transform.rotation;
        // Each frame picks a new random z rotation between -shakeRange/2 and +shakeRange/2, which
        // is -10 to 10 degrees with the default 20, until damageTime seconds have passed.
        while (elapsed < damageTime)
        {
            elapsed += Time.deltaTime;

            float rotAmt = (UnityEngine.Random.value * shakeRange) - (shakeRange / 2);
            image.transform.eulerAngles = originalRotation.eulerAngles + new Vector3(0, 0, rotAmt);

            //Wait till the next frame
            yield return null;
        }

        //reset
        image.transform.rotation = originalRotation;
    }

    /// <summary>
    /// Rest position. A value of (0,0) counts as unset, so it is captured only while x and y are
    /// both zero, and EndDrag does not clear it.
    /// </summary>
    Vector3 lastPosition;

    public void BeginDrag() {
        if (lastPosition.x == 0 && lastPosition.y == 0) lastPosition = transform.position;
    }

    public void Drag(Vector3 dv) {

        // Offsets from the rest position instead of adding to the current one, so each call places
        // the tile absolutely.
        transform.position = lastPosition + dv;

    }
    public void EndDrag() {
        // Only the visual snaps back here. Any real change to the board is left to the board's
        // TestMove.
        transform.position = lastPosition;
        deltaValue = Vector2.zero;
    }

    /// <summary>
    /// Built once per drag and cleared in OnEndDrag, so later changes to the board do not alter the
    /// line being dragged.
    /// </summary>
    List<Pai> draggedPais = null;
    // even when the number of back pais changes, it has no effect on current drag.
    List<Pai> GetDraggedPais() {
        if (draggedPais != null) return draggedPais;

        // Scans forward from this tile and then backward from its neighbour, stopping each way at
        // the first type 34. For example, a row of types [5,34,7,8,9,34] with this tile at X=3
        // yields X=3, 4, then 2.
        Pai[,] board = motherboard.GetBoard();
        List<Pai> result = new List<Pai>();
        if (vertical)
        {
            // to right;
            for (int i = Y; i < board.GetLength(1); i++)
            {
                if (board[X, i].GetPaiType() == 34) break; //skip back pai
                result.Add(board[X, i]);
            }
            //to left;
            for (int i = Y-1; i >= 0; i--)
            {
                if (board[X, i].GetPaiType() == 34) break; //skip back pai
                result.Add(board[X, i]);
            }

        } else
        {
            for (int i = X; i < board.GetLength(0); i++)
            {
                if (board[i, Y].GetPaiType() == 34) break; //skip back pai
                result.Add(board[i, Y]);
            }
            for (int i = X - 1; i >= 0; i--)
            {
                if (board[i, Y].GetPaiType() == 34) break; //skip back pai
                result.Add(board[i, Y]);
            }
        }
        draggedPais = result;
        return result;
    }

    /// <summary>
    /// Limits in pixels for each direction. A value of -1 means not yet computed for this drag.
    /// </summary>
    int maxDeltaLeft = -1; int maxDeltaRight = -1; int maxDeltaUp = -1; int maxDeltaDown = -1;

    void clearMaxDelta() {
        maxDeltaLeft = -1;
        maxDeltaRight = -1;
        maxDeltaUp = -1;
        maxDeltaDown = -1;
    }
    // Adjust v based on available back pai cells along drag direction
    public void AdjustDragRange(ref Vector3 v) {
        // Runs once per drag. Each direction walks outward from the neighbour, adding one unit per
        // type 34 cell, and stops at the first non-34 cell after a run, so only the nearest run
        // counts. Cells before the run are passed over. For example, types [7,34,34,3,34] to the
        // right with UnitWidth 88 give 176.
        if (maxDeltaLeft<0 || maxDeltaRight<0 || maxDeltaUp<0 || maxDeltaDown<0)
        {
            maxDeltaRight = 0;
            bool backPaiFound = false;
            var board = motherboard.GetBoard();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = X+1;i< Game.width;i++) {
                if (backPaiFound && board[i,Y].GetPaiType() <34) {
                    sb.AppendLine("Found non-back pai." + i.ToString() + "," + Y.ToString());
                    break; // in case of back pai separated
                }
                if (board[i, Y].GetPaiType() == 34)
                {
                    sb.AppendLine("Found back pai." + i.ToString() + "," + Y.ToString());
                    backPaiFound = true;
                    maxDeltaRight += Game.UnitWidth;

                }
            }

            maxDeltaLeft = 0;
            backPaiFound = false;
            for (int i = X-1; i >=0; i--)
            {
                if (backPaiFound && board[i, Y].GetPaiType() < 34)
                {
                    sb.AppendLine("Found non-back pai line 199." + i.ToString() + "," + Y.ToString());
                    break; // in case of back pai separated
                }
                if (board[i, Y].GetPaiType() == 34)
                {
                    sb.AppendLine("Found back pai.204" + i.ToString() + "," + Y.ToString());
                    backPaiFound = true;
                    maxDeltaLeft += Game.UnitWidth;
                }
            }

            maxDeltaUp = 0;
            backPaiFound = false;
            // Up means increasing Y, to match a positive v.y below.
            for (int i = Y+1; i < Game.height; i++)
            {
                if (backPaiFound && board[X, i].GetPaiType() <34) //back pai is less than all others
                {
                    sb.AppendLine("Found non-back pai. line 219" + i.ToString() + "," + Y.ToString());
                    break; // in case of back pai separated
                }
                if (board[X, i].GetPaiType() == 34)
                {
                    sb.AppendLine("Found back pai.225" + i.ToString() + "," + Y.ToString());
                    backPaiFound = true;
                    maxDeltaUp += Game.UnitHeight;
                }
            }

            maxDeltaDown = 0;
            backPaiFound = false;
            for (int i = Y - 1; i >=0 ; i--)
            {
                if (backPaiFound && board[X, i].GetPaiType() <34)
                {
                    sb.AppendLine("Found non-back pai. line 239" + i.ToString() + "," + Y.ToString());
                    break; // in case of back pai separated
                }
                if (board[X, i].GetPaiType() == 34)
                {
                    sb.AppendLine("Found back pai.246" + i.ToString() + "," + Y.ToString());
                    backPaiFound = true;
                    maxDeltaDown += Game.UnitHeight;
                }
            }
            Debug.Log(sb.ToString());
            Debug.Log("Delta: " + maxDeltaLeft.ToString() + ";" + maxDeltaRight.ToString() + ";" + maxDeltaUp.ToString() + ";" + maxDeltaDown.ToString());
        }

        
        // Example: v.x=300 with maxDeltaRight=176 becomes 176, and v.x=-50 with maxDeltaLeft=0
        // becomes 0.
        if (v.x > 0 && v.x > maxDeltaRight)
        {
            v.x = maxDeltaRight;
        }
        if (v.x < 0 && v.x < maxDeltaLeft*-1)
        {
            v.x = maxDeltaLeft*-1;
        }
        if (v.y > 0 && v.y > maxDeltaUp)
        {
            v.y = maxDeltaUp;
        }
        if (v.y < 0 && v.y < maxDeltaDown*-1)
        {
            v.y = maxDeltaDown*-1;
        }
    }
    bool vertical = true;
    /// <summary>
    /// Set for the length of a drag so that OnPointerClick ignores the click that may follow a
    /// drag.
    /// </summary>
    bool inDrag = false;
    public void OnBeginDrag(PointerEventData data)
    {
        
        inDrag = true;

        deltaValue = Vector2.zero;
        
        // The axis is fixed by the first movement only. A mostly horizontal start sets vertical to
        // false, and every tile in the line follows that axis until the drag ends.
        if (Math.Abs(data.delta.x) > Math.Abs(data.delta.y))
        {
            vertical = false;
        } else
        {
            vertical = true;
        }
        // Includes this tile, because the scan starts at its own cell.
        foreach(Pai pai in GetDraggedPais()) {
            
            pai.BeginDrag();

        }
        
    }
    /// <summary>
    /// Throttles the debug log to about once every half second while dragging.
    /// </summary>
    float timeCount;
    Vector3 GetMovingDelta() {
        // Example: deltaValue (40,-300) in a horizontal drag becomes (40,0), and then the right
        // limit clamps it.
        Vector3 delta = deltaValue; // we don't want dragging along y axis for horizontal dragging or along x axis for vertical dragging.
        if (vertical) {
            delta.x = 0;
        }
        else
        {
            delta.y = 0;
        }
        AdjustDragRange(ref delta); //compute the max offset base on if any back pai(34) existing.
        return delta;
    }
    public void OnDrag(PointerEventData data)
    {

        // data.delta is the movement since the last event, so this sum gives the total offset from
        // the drag start.
        deltaValue += data.delta;

        if (data.dragging)
        {
            timeCount += Time.deltaTime;
            if (timeCount > 0.5f)
            {
                timeCount = 0f;
                Debug.Log("delta: " + deltaValue);
            }
        }
        // Each event recomputes the full clamped offset and applies it to the whole line.
        Vector3 delta = GetMovingDelta();
        foreach (Pai pai in GetDraggedPais()) {
            
            pai.Drag(delta);
        }

    }


    public void OnEndDrag(PointerEventData data) //data doesn't get updated after begin drag;
    {
        // This has to come before the EndDrag loop, which zeroes this tile's deltaValue, and
        // before draggedPais is cleared. Otherwise TestMove would get a zero offset or a line
        // rebuilt from the current board.
        motherboard.TestMove(GetDraggedPais(), vertical, GetMovingDelta());
        foreach (Pai pai in GetDraggedPais())
        {
            pai.EndDrag();
        }
        
        // Resetting the line and limits makes the next drag rebuild them from the board as it
        // stands then.
        draggedPais = null;
        clearMaxDelta();
        inDrag = false;
    }


    public void Select() {
        Selected = true;
        // The grey material marks the selection. Unselect clears it by setting the material back
        // to null.
        image.material = imageGrey;
    }

    public void Unselect() {
        Selected = false;
        image.material = null;
    }

    public void OnPointerClick(PointerEventData pointerEventData) {
        if (inDrag) return; //two mutually exclusive event.
        // Only the coordinates go to the board, which decides what to select and calls Select or
        // Unselect.
        motherboard.SetSelection(X, Y);
    }
}

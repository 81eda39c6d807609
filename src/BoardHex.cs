/*
 * Runs a hexagonal puzzle board of radius N (61 cells for N = 4) with two layers: background tiles
 * and the tiles that fill them. InitBoard lays out both layers, optionally restoring saved
 * TileData. While a block is dragged, CheckBlockIsValid maps the block's center to a board hex and
 * highlights the cells it would cover. SetSelectedBlock then moves the block's tiles into
 * hexMatrixFill, clears every full line along the three hex axes and returns the points earned. In
 * Bomb mode every fifth placement turns a filled tile into a counting bomb, and CheckGameOver
 * looks for any block that still fits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class BoardHex : MonoBehaviour
{
	/// <summary>
	/// Selects the Bomb and CanRotate behaviours checked in InitBoard, SetTileSelected and
	/// SetSelectedBlock.
	/// </summary>
	public GameController.GameMode gameMode;
	public float boardWidth;
    public float boardHeight;
	private Bounds cameraBounds;

    /// <summary>
    /// Counts valid placements in Bomb mode; when it reaches 5 it goes back to 0 and a bomb is
    /// planted. Reset also sets it to 0.
    /// </summary>
    public int bombGenerateCount;

    /// <summary>
    /// These sizes are static, so every board instance shares the values from the last InitBoard
    /// call.
    /// </summary>
    public static float tileWidth;
	public static float tileHeight;
	public static float padding;

    public GameObject tilePrefab;
    public GameObject testTile;
	/// <summary>
	/// Background tiles currently tinted as a placement preview; ClearHighlightedTiles restores
	/// them and empties the list.
	/// </summary>
	public ArrayList highlightedTiles;

	public RectTransform rtBgr;
	/// <summary>
	/// Two sources let the two collapse clips chosen in PlayFillLineSoundWithNumLines play at the
	/// same time.
	/// </summary>
	AudioSource audioSourceFill1;
	AudioSource audioSourceFill2;

	public Layout hexLayout;
	/// <summary>
	/// Background tile for each board hex, read and written through Utilities with radius N; filled
	/// once in InitBoard.
	/// </summary>
	public GameObject[,] hexMatrix;
	/// <summary>
	/// Tile occupying each hex, or null when the hex is empty. Every fit test, line check and bomb
	/// pick reads this layer.
	/// </summary>
	public GameObject[,] hexMatrixFill;
	public static float tileScale;
	/// <summary>
	/// numLines and isHaveBomb are written by CheckFillRowsAndColumns and read afterwards by
	/// PlayFillLineSoundWithNumLines.
	/// </summary>
	int numLines;
	bool isHaveBomb;

	/// <summary>
	/// Valid cells keep q, r and s inside [-N, N] with q + r + s = 0.
	/// </summary>
	int N = 4; // size of Hex Board	radius N, size N*2+1

    void Start()
    {
		// playOnAwake is off, so the sources stay silent until PlayOneShot is called.
		audioSourceFill1 = gameObject.AddComponent<AudioSource>();
		audioSourceFill1.playOnAwake = false;

		audioSourceFill2 = gameObject.AddComponent<AudioSource>();
		audioSourceFill2.playOnAwake = false;
    }

	public void InitBoard(float expectedBoardHeight, TileData[,] initMatrix)
	{
		Debug.Log("width height :" + Screen.width + " " + Screen.height);
		// The highlight list is created here, so highlighting and Reset need InitBoard to have run
		// first.
		highlightedTiles = new ArrayList();

		RectTransform rtBoard = GetComponent<RectTransform> ();
		cameraBounds = Utilities.OrthographicBounds ();
        boardHeight = rtBoard.rect.size.y;

		// N-radius
		tileHeight = boardHeight / ((2 * N + 1) * 0.75f);
		// Pointy hex rows overlap by a quarter, so 2N+1 rows span (2N+1)*0.75 tile heights. For a
		// 675-unit board and N = 4 that gives tileHeight 100, tileWidth about 86.6 and pixelSize
		// about 43.3.
		tileWidth = Mathf.Sqrt (3) * tileHeight / 2;
		float pixelSize = tileWidth / 2;
		// This factor makes the prefab's rendered width equal tileWidth; it is reused for fill
		// tiles and for placed block tiles.
		tileScale = tileWidth / (tilePrefab.GetComponent<Renderer>().bounds.size.x);
        // The arrays are 2N+1 square (9 by 9), but only the hexagon's cells are ever used.
        hexMatrix = new GameObject[2*N+1,2*N+1];
        hexMatrixFill = new GameObject[2*N+1,2*N+1];
        hexLayout = new Layout (Layout.pointy, new Vector3(pixelSize, pixelSize), new Vector3(0, 0));

		// Walks every cell of the hexagon. For a given q, r is clamped so that s = -q - r also
		// stays in [-N, N]; for example q = 2 gives r from -4 to 2, seven cells.
		for (int q = -N; q <= N; q++) {
			int r1 = Mathf.Max(-N, -q - N);
			int r2 = Mathf.Min(N, -q + N);
			for (int r = r1; r <= r2; r++) {
				int s = -q - r;
				Hex hex = new Hex (q, r, s);
                Vector3 pos = Layout.HexToPixel (hexLayout, hex);
                GameObject tile = Instantiate(tilePrefab);
                tile.transform.SetParent(transform);
                tile.transform.localPosition = pos;
                tile.name = "Tile Bgr " + hex.q + "\t" + hex.r + "\t" + hex.s;
                SpriteRenderer sr = tile.GetComponent<SpriteRenderer>();
                sr.sortingLayerName = "Board";
                ThemeModeController.GetTileBgrObject(tile);

                tile.transform.localScale = Vector3.one * tileScale;
                Utilities.SetHexMatrixValue(hexMatrix, N, hex, tile);

                // initMatrix restores a saved board; when it is null, every cell starts empty.
                if (initMatrix != null)
				{
                    TileData tileData = Utilities.GetHexMatrixValue(initMatrix, N, hex);
                    if (tileData != null)
                    {
						tile = Instantiate(tilePrefab);
                        ThemeModeController.GetTileObject(tile, tileData.shapeColorName);
                        tile.transform.SetParent(transform);
                        tile.transform.localPosition = pos;
                        tile.name = "Tile Fill " + hex.q + "\t" + hex.r + "\t" + hex.s;
                        sr = tile.GetComponent<SpriteRenderer>();
                        sr.sortingLayerName = "BoardFill";

                        tile.transform.parent = this.gameObject.transform;
						tile.transform.localScale = Vector3.one * tileScale;
                        TileHex tileComp = tile.GetComponent<TileHex>();
                        tileComp.shapeIndex = tileData.shapeColorName;

						// Saved bomb counts are restored only in Bomb mode, and without the
						// opening sound and rotation.
						if (gameMode == GameController.GameMode.Bomb)
						{
                            tileComp.SetHaveBomb(tileData.bombCount, false);
						}
                        
                        Utilities.SetHexMatrixValue(hexMatrixFill, N, hex, tile);
                    }
				}                
            }
		}
	}

    /// <summary>
    /// Clears all fill tiles for a new game while keeping the background layer, then picks new
    /// shape colors and restarts the bomb counter.
    /// </summary>
    public void Reset()
    {
        for (int q = -N; q <= N; q++)
        {
            int r1 = Mathf.Max(-N, -q - N);
            int r2 = Mathf.Min(N, -q + N);
            for (int r = r1; r <= r2; r++)
            {
                int s = -q - r;
                Hex hex = new Hex(q, r, s);

				// Tile fill
                GameObject tileObj = Utilities.GetHexMatrixValue(hexMatrixFill, N, hex);
                // Destroy takes effect at the end of the frame, so the slot is also nulled here to
                // make the board read as empty at once.
                Destroy(tileObj);
                Utilities.SetHexMatrixValue(hexMatrixFill, N, hex, null);
            }
        }

        highlightedTiles.Clear();
		HexBlockRandomData.RandomShapeColors ();
        bombGenerateCount = 0;
    }

    /// <summary>
    /// Reapplies the current theme to both layers; fill tiles are redrawn from the shapeIndex they
    /// store.
    /// </summary>
    public void UpdateSkin()
    {
        for (int q = -N; q <= N; q++)
        {
            int r1 = Mathf.Max(-N, -q - N);
            int r2 = Mathf.Min(N, -q + N);
            for (int r = r1; r <= r2; r++)
            {
                int s = -q - r;
                Hex hex = new Hex(q, r, s);

                // Tile background
                GameObject tileObj = Utilities.GetHexMatrixValue(hexMatrix, N, hex);
                if (tileObj)
                {
                    ThemeModeController.GetTileBgrObject(tileObj);
                }

                // Tile filled
                tileObj = Utilities.GetHexMatrixValue(hexMatrixFill, N, hex);
                if (tileObj)
                {
                    ThemeModeController.GetTileObject(tileObj, tileObj.GetComponent<TileHex>().shapeIndex);
                }
            }
        }
    }

    /// <summary>
    /// Takes over one tile from a dropped block. The tile becomes the fill for hex, is reparented
    /// to the board, drawn on the BoardFill layer and snapped to the background tile's world
    /// position, then grows to board size over 0.2 seconds.
    /// </summary>
    public void SetTileSelected(GameObject tile, Hex hex)
	{
		Utilities.SetHexMatrixValue (hexMatrixFill, N, hex, tile);
        tile.transform.parent = this.gameObject.transform;

        SpriteRenderer sr = tile.GetComponent<SpriteRenderer>();
        sr.sortingLayerName = "BoardFill";
        sr.sortingOrder = 0;

        tile.name = "Tile Fill " + hex.q + " - " + hex.r + " - " + hex.s;
        GameObject tileBgr = Utilities.GetHexMatrixValue(hexMatrix, N, hex);
        tile.transform.position = tileBgr.transform.position;
        // In this mode the tile's own rotation is zeroed so that it lines up with the grid.
        if (gameMode == GameController.GameMode.CanRotate)
            tile.transform.rotation = Quaternion.Euler(Vector3.zero);

        iTween.ScaleTo(tile, Vector3.one * tileScale, .2f);
	}

	/// <summary>
	/// Converts the block's world center into board-local space, then into a fractional hex, and
	/// rounds it to the nearest cell. Placement tests, highlights and line checks all use this same
	/// center.
	/// </summary>
	public Hex GetCenterHexOfBlock(GameObject block)
	{
        Vector3 blockCenter = block.GetComponent<BlockHex>().getCenter();
        Vector3 elem = transform.InverseTransformPoint(blockCenter);
        FractionalHex coord = Layout.PixelToHex(hexLayout, elem);
        Hex hexCenter = FractionalHex.HexRound(coord);

        return hexCenter;
	}

	/// <summary>
	/// Fit test used while dragging. With highlight true, old highlights are always cleared, and
	/// the preview is drawn only when the block fits.
	/// </summary>
	public bool CheckBlockIsValid(GameObject block, bool highlight)
	{		
		bool isValid = CheckBlockCanFillInBoard(block);

		if (highlight)
		{
			ClearHighlightedTiles();
            if (isValid)
			{
				HighlightForSelectedBlock(block);
            }
		}

		return isValid;
	}

	public bool CheckBlockCanFillInBoard(GameObject block)
	{
		if (block == null)
		{
			return false;
		}

		Hex hexCenter = GetCenterHexOfBlock(block);
		return CheckBlockCanFillInBoardWithIndex(block, hexCenter);
	}

	/// <summary>
	/// Fails on the first block cell that lands outside the hexagon (any of q, r or s beyond ±N) or
	/// on an occupied cell. An empty points list passes.
	/// </summary>
	public bool CheckBlockCanFillInBoardWithIndex(GameObject block, Hex hexCenter)
	{
		if (block == null)
		{
			return false;
		}

		BlockHex blockObj = block.GetComponent<BlockHex>();
		if (blockObj == null)
		{
			Debug.Log("blockObj null");
		}

		foreach (Hex blockElem in blockObj.blockInfo.points)
		{
			Hex hex = Hex.Add(hexCenter, blockElem);

			if (hex.q < -N || hex.q > N || hex.r < -N || hex.r > N || hex.s < -N || hex.s > N)
			{
				return false;
			}

			GameObject tileBoard = Utilities.GetHexMatrixValue(hexMatrixFill, N, hex);
			if (tileBoard) {
				return false;
			}
		}

		Debug.Log ("CAN FILL");
		return true;
	}

	/// <summary>
	/// Moves each of the block's tiles onto the board at center plus offset. Offsets with no tile
	/// in the block's own hexMatrix are skipped.
	/// </summary>
	public void PlaceSelectedBlockInPosition(GameObject block)
	{
		BlockHex selectedBlockObj = block.GetComponent<BlockHex>();

		// Tim tam block trong world
		// Doi tam block trong world -> toa do tuong doi voi world
		// Tu toa do tuong doi tinh ra tam trong board
		Hex hexCenter = GetCenterHexOfBlock(block);

		int blockN = selectedBlockObj.blockInfo.N;
		foreach (Hex blockHex in selectedBlockObj.blockInfo.points)
		{
			Hex hexInBoard = Hex.Add(hexCenter, blockHex);

			GameObject tile = Utilities.GetHexMatrixValue(selectedBlockObj.hexMatrix, blockN, blockHex);
			if (tile)
			{
				SetTileSelected(tile, hexInBoard);				
			}
		}
	}

	/// <summary>
	/// Returns 0 and changes nothing when the block does not fit. Otherwise the score is the
	/// block's own points plus the line-clear score, for example 4 + 30 for a placement that clears
	/// two lines.
	/// </summary>
	public int SetSelectedBlock(GameObject block)
	{
        ClearHighlightedTiles();
		int value = 0;

		bool isValid = CheckBlockCanFillInBoard(block);
		if (isValid)
		{
			PlaceSelectedBlockInPosition(block);
			BlockHex blockHex = block.GetComponent<BlockHex>();
			value += blockHex.getPointScrored();
			// Lines are cleared before the countdown is posted, so bombs removed by this move are
			// already marked removed and do not tick down.
			value += CheckFillRowsAndColumns(block);

			// Posted on every valid placement; each bomb tile that registered for it counts down
			// by one.
			NotificationCenter.DefaultCenter.PostNotification(this, "DecreaseBombCount");
			if (gameMode == GameController.GameMode.Bomb)
			{
				bombGenerateCount++;
				if (bombGenerateCount == 5)
				{
					bombGenerateCount = 0;

					// A bomb goes only on a filled tile that has none yet. When no such tile
					// exists, no bomb is planted but the counter still restarts.
					GameObject tileObj = RandomOneFilledTile();
					if (tileObj)
					{
                        tileObj.GetComponent<TileHex>().SetHaveBomb();
					}
				}
            }
		}

        return value;
	}

    /// <summary>
    /// Returns a random filled tile without a bomb, or null when there is none.
    /// </summary>
    public GameObject RandomOneFilledTile()
    {
        GameObject rndTile = null;

        // no filled tile without a bomb: no bomb this time
        foreach (GameObject tileObj in hexMatrixFill)
        {
            if (tileObj && !tileObj.GetComponent<TileHex>().isHaveBomb)
            {
                rndTile = tileObj;
            }
        }
        if (rndTile == null)
        {
            return null;
        }
        // The scan above ensures a candidate exists, so this loop keeps picking random hexagon
        // cells until it hits a filled one without a bomb.
        do
        {
            // q is uniform over [-N, N] and r is uniform over that column's valid range, so cells
            // in shorter columns are picked more often.
            int q = UnityEngine.Random.Range(-N, N + 1);

            int r1 = Mathf.Max(-N, -q - N);
			int r2 = Mathf.Min(N, -q + N);
            int r = UnityEngine.Random.Range(r1, r2 + 1);

            int s = -q - r;
            rndTile = Utilities.GetHexMatrixValue(hexMatrixFill, N, new Hex(q, r, s));
			if (rndTile && rndTile.GetComponent<TileHex>().isHaveBomb)
			{
				rndTile = null;
			}

        } while (rndTile == null);

        return rndTile;
    }

	/// <summary>
	/// Returns the first block in the block list that fits somewhere on the board, or null when
	/// none of them fits.
	/// </summary>
	public GameObject CheckGameOver()
	{
        ArrayList listBlocks = GameControllerHex.sharedGameController.blockList.GetComponent<BlockListHex>().listBlocks;
        foreach (GameObject blockObj in listBlocks)
		{
			BlockHex blockHex = blockObj.GetComponent<BlockHex>();
            // Centers are tried over a hexagon enlarged by half the block's size (integer
            // division), so blocks whose cells reach back inside from beyond the edge are still
            // tested. For example, N = 4 and a block N of 3 gives radius 5.
            int numTest = N + blockHex.blockInfo.N / 2;
            for (int q = -numTest; q <= numTest; q++)
            {
                int r1 = Mathf.Max(-numTest, -q - numTest);
                int r2 = Mathf.Min(numTest, -q + numTest);
                for (int r = r1; r <= r2; r++)
                {
                    int s = -q - r;
                    Hex hexInBoardCenter = new Hex(q, r, s);

                    // In CanRotate mode six orientations are tried. Each pass after the first
                    // rotates the previous point set again, so the turns accumulate.
                    int numOfRotate = GameControllerHex.gameMode == GameController.GameMode.CanRotate ? 5 : 0;
                    Hex[] blockPoints = blockHex.blockInfo.points;
                    for (int i = 0; i <= numOfRotate; i++)
                    {
                        if (i > 0)
                            blockPoints = BlockInfo.GetRotate60Points(blockPoints);
                        
                        bool canFill = true;
                        foreach (Hex hex in blockPoints)
                        {
                            Hex hexInBoard = Hex.Add(hexInBoardCenter, hex);

                            if (hexInBoard.q < -N || hexInBoard.q > N || hexInBoard.r < -N || hexInBoard.r > N || hexInBoard.s < -N || hexInBoard.s > N)
                            {
                                canFill = false;
                                break;
                            }

                            GameObject tileBoard = Utilities.GetHexMatrixValue(hexMatrixFill, N, hexInBoard);
							if (tileBoard) {
								canFill = false;
								break;
							}
                        }

                        if (canFill)
                            return blockObj;
                    }
                }
            }
		}

		return null;
	}

	/// <summary>
	/// Finds and clears full lines through each cell the block just covered, along all three axes
	/// (constant q, r or s), and returns the score. Slots are nulled only after every line has been
	/// checked, so crossing full lines are both found; cleared tiles shrink away and are destroyed
	/// when their tween ends.
	/// </summary>
	public int CheckFillRowsAndColumns(GameObject block)
	{
		BlockHex blockObj = block.GetComponent<BlockHex>();

        int score, bombCount;
		score = 0;
		bombCount = 0;
        numLines = 0;
		isHaveBomb = false;

        Hex hexInBoardCenter = GetCenterHexOfBlock(block);

        ArrayList removedTilesXList = new ArrayList();
        ArrayList removedTilesYList = new ArrayList();
        ArrayList removedTilesZList = new ArrayList();

		// Keys of lines already cleared in this call, so a line crossed by several block cells
		// counts only once.
		List<int> removedLineX = new List<int>();
		List<int> removedLineY = new List<int>();
		List<int> removedLineZ = new List<int>();

        // Each tile shrinks for (d + 1) × timeUnit / 6 seconds, where d is its distance from the
        // block center in r (in q for r-lines). For example, d = 2 gives 3 × 0.133 ≈ 0.4 s, so the
        // clear ripples outward.
        float timeUnit = 0.8f; // time break each tile

		foreach (Hex blockPoint in blockObj.blockInfo.points)
		{
			Hex hexInBoard = Hex.Add(hexInBoardCenter, blockPoint);
            bool filledX, filledY, filledZ;
            bool haveTile;

            filledX = true;
            filledY = true;
            filledZ = true;
			haveTile = false;

            ArrayList removedTilesX = new ArrayList();
            ArrayList removedTilesY = new ArrayList();
            ArrayList removedTilesZ = new ArrayList();

            int x = hexInBoard.q;
			// Check x
			if (!removedLineX.Contains(x))
			{				
				// Cells on the line q = x run over the same clamped r range used to build the
				// board.
				int r1 = Mathf.Max (-N, -x - N);
				int r2 = Mathf.Min (N, -x + N);
				for (int y = r1; y <= r2; y++)
				{
					haveTile = true;
					int z = -x - y;
					Hex hex = new Hex (x, y, z);
					GameObject tileBoard = Utilities.GetHexMatrixValue (hexMatrixFill, N, hex);
					if (tileBoard) {				
						removedTilesX.Add (hex);
					} else {
						filledX = false;
						break;
					}
				}

				// haveTile is true only when at least one cell was checked, and filledX stays true
				// only if none of those cells was empty.
				if (filledX && haveTile)
				{
					removedLineX.Add (x);
                    ++numLines;
					{
						Debug.Log ("== X " + x);
						removedTilesXList.Add (removedTilesX);
                        foreach (Hex hex in removedTilesX)
						{
							int timeScale = Mathf.Abs (hexInBoardCenter.r - hex.r);
							Debug.Log ("timeScale * " + timeScale);

							GameObject destroyedTile = Utilities.GetHexMatrixValue(hexMatrixFill, N, hex);

							Hashtable hashParams = new Hashtable();
							hashParams.Add("Tile", destroyedTile);

							TileHex tileHex = destroyedTile.GetComponent<TileHex>();
							// A tile shared with a line already cleared in this call is skipped,
							// so its bomb count and animation are handled once.
							if (tileHex.isRemoved)
								continue;
							// A bomb's remaining count is added to the bonus; tiles without a bomb
							// keep bombCount 0.
							bombCount += tileHex.bombCount;
                            tileHex.SetRemoved();

							if (tileHex.isHaveBomb)
								isHaveBomb = true;

							float timeUnitScale = timeUnit / 6;
							Debug.Log ("timeUnit * " + timeUnitScale);

							// When the shrink ends, iTween calls TileScaleToComplete on this
							// object and passes the tile in hashParams.
							iTween.ScaleTo (destroyedTile, 
								iTween.Hash(
									"scale", Vector3.zero,
									"time", (timeScale + 1) * timeUnitScale,
									"onComplete", "TileScaleToComplete",
									"onCompleteParams", hashParams,
									"onCompleteTarget", this.gameObject,
									"easeType", iTween.EaseType.easeInOutBounce
								)
							);
						}
					}
				}                
			}

			// Check y
			haveTile = false;
			int r = hexInBoard.r;
			if (!removedLineY.Contains(r))
			{
				// The r-line holds the cells with fixed r; q is clamped so that s stays inside the
				// board.
				int q1 = Mathf.Max (-N, -r - N);
				int q2 = Mathf.Min (N, -r + N);
				for (x = q1; x <= q2; x++)
				{
					haveTile = true;
					int z = -x - r;
					Hex hex = new Hex (x, r, z);
					GameObject tileBoard = Utilities.GetHexMatrixValue(hexMatrixFill, N, hex);
					if (tileBoard) {				
						removedTilesY.Add (hex);
					} else {
						filledY = false;
						break;
					}
				}

				if (filledY && haveTile)
				{
					removedLineY.Add (r);
                    ++numLines;
					{
						Debug.Log ("== Y " + r);
						removedTilesYList.Add (removedTilesY);
                        foreach (Hex hex in removedTilesY)
						{
							int timeScale = Mathf.Abs (hexInBoardCenter.q - hex.q);
							Debug.Log ("timeScale * " + timeScale);

							GameObject destroyedTile = Utilities.GetHexMatrixValue(hexMatrixFill, N, hex);

							Hashtable hashParams = new Hashtable();
							hashParams.Add("Tile", destroyedTile);

							TileHex tileHex = destroyedTile.GetComponent<TileHex>();
							if (tileHex.isRemoved)
								continue;
							bombCount += tileHex.bombCount;
                            tileHex.SetRemoved();

							if (tileHex.isHaveBomb)
								isHaveBomb = true;

							float timeUnitScale = timeUnit / 6;
							Debug.Log("timeUnit * " + timeUnitScale);
							iTween.ScaleTo(destroyedTile, 
								iTween.Hash(
									"scale", Vector3.zero,
									"time", (timeScale + 1) * timeUnitScale,
									"onComplete", "TileScaleToComplete",
									"onCompleteParams", hashParams,
									"onCompleteTarget", this.gameObject,
									"easeType", iTween.EaseType.easeInOutBounce
								)
							);
						}
					}
				}
			}

			// Check z
			haveTile = false;
			int s = hexInBoard.s;
			if (!removedLineZ.Contains(s))
			{				
				// The s-line holds the cells with fixed s; y is derived as -s - x.
				int q1 = Mathf.Max (-N, -s - N);
				int q2 = Mathf.Min (N, -s + N);
				for (x = q1; x <= q2; x++)
				{
					haveTile = true;
					int y = -s - x;
					Hex hex = new Hex (x, y, s);
					GameObject tileBoard = Utilities.GetHexMatrixValue(hexMatrixFill, N, hex);
					if (tileBoard) {				
						removedTilesZ.Add (hex);
					} else {
						filledZ = false;
						break;
					}
				}

				if (filledZ && haveTile)
				{
					removedLineZ.Add (s);
                    ++numLines;
					{
						Debug.Log ("== Z " + s);
						removedTilesZList.Add (removedTilesZ);
                        foreach (Hex hex in removedTilesZ)
						{
							int timeScale = Mathf.Abs (hexInBoardCenter.r - hex.r);
							Debug.Log ("timeScale * " + timeScale);

							GameObject destroyedTile = Utilities.GetHexMatrixValue(hexMatrixFill, N, hex);

							Hashtable hashParams = new Hashtable();
							hashParams.Add("Tile", destroyedTile);

							TileHex tileHex = destroyedTile.GetComponent<TileHex>();
							if (tileHex.isRemoved)
								continue;
							bombCount += tileHex.bombCount;
                            tileHex.SetRemoved();

							if (tileHex.isHaveBomb)
								isHaveBomb = true;

							float timeUnitScale = timeUnit / 6;
							Debug.Log ("timeUnit * " + timeUnitScale);
							iTween.ScaleTo(destroyedTile, 
								iTween.Hash(
									"scale", Vector3.zero,
									"time", (timeScale + 1) * timeUnitScale,
									"onComplete", "TileScaleToComplete",
									"onCompleteParams", hashParams,
									"onCompleteTarget", this.gameObject,
									"easeType", iTween.EaseType.easeInOutBounce
								)
							);
						}
					}
				}                
			}
        }

        // Destroy board tiles

        foreach (ArrayList listTile in removedTilesXList)
        {
            // These slots become empty now even though their tiles are still shrinking; the
            // GameObjects are destroyed later in TileScaleToComplete.
            foreach (Hex hex in listTile)
            {
                Utilities.SetHexMatrixValue(hexMatrixFill, N, hex, null);
            }
        }

        foreach (ArrayList listTile in removedTilesYList)
        {            
            foreach (Hex hex in listTile)
            {
                Utilities.SetHexMatrixValue(hexMatrixFill, N, hex, null);
            }
        }

        foreach (ArrayList listTile in removedTilesZList)
        {
            foreach (Hex hex in listTile)
            {
				Utilities.SetHexMatrixValue(hexMatrixFill, N, hex, null);
            }
        }

        Debug.Log("Num lines: " + numLines);
		// The line score grows with the number of distinct lines: 1 gives 10, 2 gives 30, 3 gives
		// 60, 4 gives 100, 5 gives 150, and 6 or more give 210.
		switch (numLines)
		{
            case 0:
                score = 0;
                break;
            case 1:
                score = 10;
                break;
            case 2:
                score = 30;
                break;
            case 3:
                score = 60;
                break;
            case 4:
                score = 100;
                break;
            case 5:
                score = 150;
                break;
            default:
                score = 210;
                break;
        }

        // Each removed bomb adds 10 per remaining count; for example, two lines and one bomb at 4
        // give 30 + 40 = 70.
        score += bombCount * 10;
		
		// Uses numLines and isHaveBomb from this call, so it has to come after the line checks
		// above.
		PlayFillLineSoundWithNumLines ();

        return score;
	}

	/*
	 * Play sound when fill line
	 */
	void PlayFillLineSoundWithNumLines()
	{
		// Nothing plays when sound is off.
		if (!GameData.GetSharedGamedata ().isSoundOff) {
			if(isHaveBomb)
			{
				AudioManager.PlaySound(AudioManager.Instance().bombCancel);
			}

			// Play fill line
			if (numLines == 0) {
				return;
			}

			AudioClip[] collapseSound1 = null;
			AudioClip[] collapseSound2 = null;
			// One line picks the level 1 clips, two lines level 2, and three or more level 3. One
			// random clip from each array then plays on its own source.
			switch (numLines) {				
			case 0:
				break;
			case 1:
				collapseSound1 = AudioManager.Instance ().collapseLevel1_1;
				collapseSound2 = AudioManager.Instance ().collapseLevel1_2;
				break;
			case 2:
				collapseSound1 = AudioManager.Instance ().collapseLevel2_1;
				collapseSound2 = AudioManager.Instance ().collapseLevel2_2;
				break;
			default:
				collapseSound1 = AudioManager.Instance ().collapseLevel3_1;
				collapseSound2 = AudioManager.Instance ().collapseLevel3_2;
				break;
			}

			AudioClip soundFill1 = collapseSound1 [UnityEngine.Random.Range (0, collapseSound1.Length)];
			AudioClip soundFill2 = collapseSound2 [UnityEngine.Random.Range (0, collapseSound2.Length)];
			audioSourceFill1.PlayOneShot (soundFill1);
			audioSourceFill2.PlayOneShot (soundFill2);
		}
	}

    /// <summary>
    /// Invoked by iTween after a cleared tile has shrunk; its board slot was already nulled in
    /// CheckFillRowsAndColumns.
    /// </summary>
    void TileScaleToComplete(Hashtable param)
    {
        GameObject destroyedTile = (GameObject)param["Tile"];
        Destroy(destroyedTile);
    }

	/// <summary>
	/// Previews a placement: each covered background tile takes the block tile's sprite, tinted
	/// with a lighter version of the first covered tile's color. Cells that fall off the board are
	/// skipped.
	/// </summary>
	public void HighlightForSelectedBlock(GameObject block)
    {
        // Add mask
        Hex hexCenter = GetCenterHexOfBlock(block);
        BlockHex blockObj = block.GetComponent<BlockHex>();

        Color maskColor = Color.white;
		bool setColor = false; 

		foreach (Hex blockHex in blockObj.blockInfo.points)
		{
			Hex hexInBoard = Hex.Add(hexCenter, blockHex);

            GameObject tileBoardBgr = Utilities.GetHexMatrixValue(hexMatrix, N, hexInBoard);
            if (tileBoardBgr)
            {
                SpriteRenderer tileBgrSpriteRenderer = tileBoardBgr.GetComponent<SpriteRenderer>();

                GameObject blockTile = Utilities.GetHexMatrixValue(blockObj.hexMatrix, blockObj.blockInfo.N, blockHex);
                SpriteRenderer sr = blockTile.GetComponent<SpriteRenderer>();
                if (!setColor)
				{
                    maskColor = Utilities.getLighterColor(sr.color);
                    setColor = true;
				}
				tileBgrSpriteRenderer.color = maskColor;
                tileBgrSpriteRenderer.sprite = sr.sprite;

                highlightedTiles.Add(tileBoardBgr);
            } 
		}
	}

    /// <summary>
    /// Restores each previewed background tile to the current theme's look before emptying the
    /// list.
    /// </summary>
    public void ClearHighlightedTiles()
    {
        foreach (GameObject tileBoardBgr in highlightedTiles)
        {
			ThemeModeController.GetTileBgrObject(tileBoardBgr);

		} 

        highlightedTiles.Clear();
    }

	/// <summary>
	/// Bomb exploded
	/// </summary>
	public void Explose()
	{
		// Plays the explosion sound and shakes the board for 1.5 seconds; only when the shake ends
		// does the game end, through GameOverByBombExplode.
		AudioManager.PlaySound(AudioManager.Instance().bombExploded);
		Vector3 shake = new Vector3 (1.0f, 1.0f);
		iTween.ShakePosition (this.gameObject, iTween.Hash ("amount", shake, "time", 1.5f, "onComplete", "GameOverByBombExplode", "onCompleteTarget", this.gameObject));
	}

	/// <summary>
	/// Called by iTween at the end of the shake started in Explose.
	/// </summary>
	public void GameOverByBombExplode()
	{
        GameControllerHex.sharedGameController.GameOver(true);
    }

	// Update is called once per frame
	void Update ()
	{
		
	}
}

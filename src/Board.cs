/*
 * Builds a square grid of background tiles and tracks which cells hold placed tiles. It then
 * answers placement questions, commits a dragged block onto the grid, and clears full lines with
 * staggered shrink animations. Line clears also produce scores and sounds. Two parallel arrays
 * share the same [i, j] indexing: i counts cells left to right from the board's left edge, and j
 * counts top to bottom. A typical turn runs CheckBlockIsValid while dragging, then
 * PlaceSelectedBlockInPosition, then SetSelectedBlock. That last step scores the move, clears full
 * lines and publishes waitTime, the length of the clear animation. Bomb mode and the DoubleCross
 * whole-board clear branch off inside these same calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Board : MonoBehaviour
{
	/// <summary>
	/// Instance copy of the mode, read by SetTileSelected, SetSelectedBlock,
	/// CheckFillRowsAndColumns, CalculatePointsAndPlaySound and OnDestroy. InitBoard and
	/// CheckGameOver read the static GameController.gameMode instead.
	/// </summary>
	public GameController.GameMode gameMode;
	/// <summary>
	/// Background tile for every cell, created once in InitBoard. It also serves as the position
	/// reference for the cell.
	/// </summary>
	public GameObject[,]	    matrix;
	/// <summary>
	/// Placed tile per cell. Null means the cell is empty, and every emptiness and line check reads
	/// only this array.
	/// </summary>
	public GameObject[,]		matrixFill;
	/// <summary>
	/// Static, so every Board shares these sizes. A DoubleCross board overwrites them with 7 until
	/// OnDestroy restores them.
	/// </summary>
	public static int matrixWidth = 10;
	public static int matrixHeight = 10;
	/// <summary>
	/// Holds the size that was in force before InitBoard switched to the 7x7 DoubleCross grid.
	/// </summary>
	static int matrixWidthBeforeDoubleCross = 10;

	public	float	boardWidth;
	public	float	boardHeight;
	public	RectTransform	rectBoardBgr;

	Bounds cameraBounds;
	public int bombGenerateCount;
	
	public static float tileWidth;
	public static float tileHeight;
	public	static	float	padding;
	public	GameObject		tilePrefab;
	public GameObject testTile;
	
	//Highlight
	public ArrayList highlightedTiles;
	AudioSource		audioSourceFill1;
	AudioSource		audioSourceFill2;

	//Highlight rows, cols
	public	GameObject			lineHozPrefab;
	public	GameObject			lineVerPrefab;
	GameObject[]			listLineVerFlag;
	GameObject[]			listLineHozFlag;
	public	static float		tileScale;
	/// <summary>
	/// Per-step delay unit for the clear animation, computed in InitBoard from the board width.
	/// </summary>
	float		deltaTime;	
	/// <summary>
	/// Static result of the last CheckFillRowsAndColumns call: seconds until the farthest cleared
	/// tile starts its removal.
	/// </summary>
	public static float			waitTime;

	ParticleSystem particleSnowExplosionPrefab;

    /// <summary>
    /// Adds two separate sources so that PlayFillLineSoundWithNumLines can play two clips at the
    /// same time.
    /// </summary>
    protected virtual void Start()
    {
		audioSourceFill1 = gameObject.AddComponent<AudioSource>();
		audioSourceFill1.playOnAwake = false;
		
		audioSourceFill2 = gameObject.AddComponent<AudioSource>();
		audioSourceFill2.playOnAwake = false;
	}

	/// <summary>
	/// The restore happens only when this instance's gameMode field is DoubleCross.
	/// </summary>
	void OnDestroy()
	{
		if (gameMode == GameController.GameMode.DoubleCross)
		{
			Board.matrixWidth = Board.matrixHeight = matrixWidthBeforeDoubleCross;
		}
	}

	/// <summary>
	/// Sizes the board from rectBoardBgr's width and spawns one background per cell. It optionally
	/// spawns a filled tile per cell from initMatrix. DoubleCross forces a 7x7 grid and saves the
	/// previous size first.
	/// </summary>
	public void InitBoard(float expectedBoardHeight, TileData[,] initMatrix)
	{
		if (GameController.gameMode == GameController.GameMode.DoubleCross)
		{
			matrixWidthBeforeDoubleCross = Board.matrixWidth;
			Board.matrixWidth = Board.matrixHeight = 7;
		}
		else
		{
			listLineVerFlag = new GameObject[matrixWidth];
		}

		listLineVerFlag = new GameObject[matrixWidth];
		listLineHozFlag = new GameObject[matrixHeight];

		Debug.Log("width height :"+Screen.width+" "+Screen.height);

		matrix = new GameObject[matrixWidth, matrixHeight];
		matrixFill = new GameObject[matrixWidth, matrixHeight];
		// For example, width 10 gives 0.07 s per step, and the 7-wide DoubleCross board gives 0.1
		// s.
		deltaTime = 0.7f / matrixFill.GetLength(0);
		highlightedTiles = new ArrayList();

		// The board is square and takes its height from the rect's width too.
		boardWidth = boardHeight = rectBoardBgr.rect.size.x;
		
		tileWidth = tileHeight = boardWidth / (matrixWidth * 1f);
		// Scales the prefab so that its rendered width equals one cell. The 0.93 factor then
		// shrinks it slightly, leaving a gap between tiles. For example, a 700-unit board of 10
		// cells gives tileWidth 70.
		float correctionScale = tileWidth / tilePrefab.GetComponent<Renderer>().bounds.size.x;
		tileScale = correctionScale * 0.93f;

		// Starts at the top-left corner and places each tile at its cell centre. j moves down by
		// one tile height per row, and i moves right by one tile width.
		float yPos = boardHeight / 2;

		for (int j = 0; j < matrixHeight; j++)
		{
			float xPos = - boardWidth / 2;

			for (int i = 0; i < matrixWidth; i++)
			{
				Vector3 spawnPos = new Vector3(xPos + tileWidth/2, yPos - tileHeight/2);
				GameObject titleBgrObj = Instantiate(tilePrefab);
				SpriteRenderer spriteRenderer = titleBgrObj.GetComponent<SpriteRenderer>();
				titleBgrObj.name = "Tile Bgr " + i + " - " + j;
				spriteRenderer.sortingLayerName = "Board";
				ThemeModeController.GetTileBgrObject(titleBgrObj);
				titleBgrObj.transform.parent = gameObject.transform;
				titleBgrObj.transform.localPosition = spawnPos;
				titleBgrObj.transform.localScale = Vector3.one * tileScale;
				matrix[i, j] = titleBgrObj;

				//Add init matrix
				if (initMatrix != null && initMatrix.GetLength(0) == matrix.GetLength(0) && initMatrix.GetLength(1) == matrix.GetLength(1))
				{
					// Cells are copied only when initMatrix has exactly the board's dimensions.
					// Otherwise the board starts empty, and null entries stay empty.
					TileData tiledata = initMatrix[i, j];
					if (tiledata != null)
					{
						titleBgrObj = Instantiate(tilePrefab);
						spriteRenderer = titleBgrObj.GetComponent<SpriteRenderer>();
						titleBgrObj.name = "Tile Fill " + i + " - " + j;
						titleBgrObj.tag = "Tile" + tiledata.shapeColorName;
						spriteRenderer.sortingLayerName = "BoardFill";
                        
						titleBgrObj.transform.parent = gameObject.transform;
						titleBgrObj.transform.localPosition = spawnPos;
						titleBgrObj.transform.localScale = Vector3.one * tileScale;
						ThemeModeController.GetTileObject(titleBgrObj, tiledata.shapeColorName);

						Tile tile = titleBgrObj.GetComponent<Tile>();
						tile.AddDots(tiledata.dotCount);
						tile.shapeIndex = tiledata.shapeColorName;

						// Restores saved bomb counts only in Bomb mode. In other modes the
						// bombCount in tiledata is ignored.
						if (GameController.gameMode== GameController.GameMode.Bomb)
						{
							tile.SetHaveBomb(tiledata.bombCount, false);
						}

						matrixFill[i, j] = titleBgrObj;
					}
				}
				xPos +=  tileWidth;
			}
			yPos -= tileHeight;
		}
	}

	/// <summary>
	/// Destroys every placed tile but keeps the backgrounds, then drops the highlight list and
	/// restarts the bomb placement counter.
	/// </summary>
	public void Reset()
	{
		for (int i = 0; i < matrixFill.GetLength(0); i++)
		{
			for (int j = 0; j < matrixFill.GetLength(1); j++)
			{
				GameObject titleBgrObj = matrixFill[i, j];
				Destroy(titleBgrObj);
				matrixFill[i, j] = null;
			}

		}
		
		highlightedTiles.Clear();
		bombGenerateCount = 0;
	}
	
	/// <summary>
	/// Re-applies the current theme to backgrounds and placed tiles. Placed tiles keep their shape
	/// through tile.shapeIndex.
	/// </summary>
	public void UpdateSkin()
	{
		for (int i = 0; i < matrix.GetLength(0); i++)
		{
			for (int j = 0; j < matrix.GetLength(1); j++)
			{
				GameObject tileBgr = matrix[i, j];

				if (tileBgr)
				{
					ThemeModeController.GetTileBgrObject(tileBgr);
				}
			}
		}

		for (int i = 0; i < matrixFill.GetLength(0); i++)
		{
			for (int j = 0; j < matrixFill.GetLength(1); j++)
			{
				GameObject tileFill = matrixFill[i, j];
				
				if (tileFill)
				{
					Tile tile = tileFill.GetComponent<Tile>();

					tile.UpdateSkinDots();
					ThemeModeController.GetTileObject(tileFill, tile.shapeIndex);
				}
			}
		}
	}

	/// <summary>
	/// A cell outside the grid reports false, meaning not empty. Callers that must stay inside the
	/// board check bounds themselves.
	/// </summary>
	public bool CheckTileIsEmpty(int i, int j)
	{
		if ((i >= 0 && i < matrixFill.GetLength(0)) && (j >= 0 && j < matrixFill.GetLength(1)))
		{
			GameObject tileObj = matrixFill[i, j];
			return tileObj == null;
		}
		
		return false;
	}
	
	/// <summary>
	/// Moves a block's tile onto the board: it becomes a child of the board, snaps to the cell's
	/// background position and joins the BoardFill layer. It then scales up to tileScale over 0.2
	/// s. Indices outside the grid make this a no-op.
	/// </summary>
	public void SetTileSelected(GameObject tile, int i, int j)
	{
		if ((i >= 0 && i < matrixFill.GetLength(0)) && (j >= 0 && j < matrixFill.GetLength(1)))
		{
			matrixFill[i, j] = tile;
			GameObject tileBgr =  matrix[i, j];
			
			tile.transform.parent = transform;
			SpriteRenderer spriteRenderer = tile.GetComponent<SpriteRenderer>();
			spriteRenderer.sortingLayerName = "BoardFill";
			spriteRenderer.sortingOrder = 0;
			tile.name = "Tile Fill " + i + " - " + j;
			
			tile.transform.position = tileBgr.transform.position;

			if (gameMode == GameController.GameMode.CanRotate)
			{
				tile.transform.rotation = Quaternion.Euler(Vector3.zero);
			}
				
			iTween.ScaleTo(tile, Vector3.one * tileScale, 0.2f); // zoom in animation
		}
	}

	/// <summary>
	/// Converts a block's top-left tile centre into cell indices. It measures the offset from the
	/// top-left corner of cell [0,0] and floors it by the tile size. It also moves testTile to that
	/// centre.
	/// </summary>
	public Vector2 GetTopLeftIndexOfBlock(GameObject block)
	{
		Block blockScript = block.GetComponent<Block>();

		Rect topLeftRect = blockScript.getTopLeftTileRect();

		testTile.transform.position = topLeftRect.center;

		Vector3 pos1 = topLeftRect.center;
		GameObject definedTile = matrix[0, 0];
		// Corner of cell [0,0]: half a tile left of its centre and half a tile up. tileWidth
		// serves for both axes because tiles are square.
		Vector3 pos2 = new Vector3(definedTile.transform.position.x - tileWidth / 2, definedTile.transform.position.y + tileWidth / 2);

		Vector3 deltaPos = pos1 - pos2;

		// For example, with tileWidth 0.5, corner (-2.5, 2.5) and centre (-1.6, 1.9), the delta is
		// (0.9, -0.6), so i = floor(1.8) = 1 and j = floor(1.2) = 1.
		int i = Mathf.FloorToInt(deltaPos.x / tileWidth); //column
		int j = Mathf.FloorToInt(-deltaPos.y / tileHeight); //row

        return new Vector2(i, j);
    }
	
	/// <summary>
	/// Old highlights are cleared whenever highlight is true. The new highlight is drawn only for a
	/// valid spot, so an invalid position leaves the board unhighlighted.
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

	/// <summary>
	/// Tries every cell as the top-left origin and stops at the first fit. A board with no fitting
	/// spot costs a full scan.
	/// </summary>
	public bool CheckMatrixCanFillInBoard(int[,] matrix)
	{
		for (int i = 0; i < matrixFill.GetLength(0); i++)
		{
			for (int j = 0; j < matrixFill.GetLength(1); j++)
			{
				if (CheckMatrixCanFillInBoardWithIndex(matrix, new Vector2(i, j)))
				{
					return true;
				}
			}
		}

		return false;
	}

	//topleftIndex: row column
	//check matrix was allow to fill at topLeft
	public bool CheckMatrixCanFillInBoardWithIndex(int[,] matrix, Vector2 topLeftIndex)
	{
		int i = (int)topLeftIndex.x;
		int j = (int)topLeftIndex.y;
		
		// The origin must lie in the grid and the piece's far corner must too. For example, a
		// 3-wide piece on a 10-wide board can start at i 0 to 7.
		if (i >= 0 && i < matrixFill.GetLength(0) && j >= 0 && j < matrixFill.GetLength(1) &&
			(i + matrix.GetLength(0) - 1) < matrixFill.GetLength(0) && (j + matrix.GetLength(1) - 1) < matrixFill.GetLength(1))
		{
			bool isReadyToFill = true;
			
			// i and j are reused as piece offsets. Once isReadyToFill is false it stays false,
			// because the break leaves only the inner loop.
			for (i = 0; i < matrix.GetLength(0); i++)
			{
				for (j = 0; j < matrix.GetLength(1); j++)
				{
					// Any non-zero entry counts as an occupied piece cell.
					int pieceTileIndex = matrix[i, j];
					
					if (pieceTileIndex != 0)
					{
						if (!CheckTileIsEmpty((int)topLeftIndex.x + i, (int)topLeftIndex.y + j))
						{
							isReadyToFill = false;
							break;
						}
					}
				}
			}
			
			return isReadyToFill;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Uses the block's current screen position to pick the origin cell. A null block is simply not
	/// placeable.
	/// </summary>
	public bool CheckBlockCanFillInBoard(GameObject block)
	{
		if (block == null)
		{
			return false;
		}
		
		Vector2 topLeftIndex = GetTopLeftIndexOfBlock(block);
		
		return CheckBlockCanFillInBoardWithIndex(block, topLeftIndex);
	}
	
	public bool CheckBlockCanFillInBoardWithIndex(GameObject block, Vector2 topLeftIndex)
	{
		if (block == null)
		{
			return false;
		}
		
		Block blockScript = block.GetComponent<Block>();

		return CheckBlockCanFillInBoardWithIndex(blockScript.matrix, topLeftIndex);
	}

	//topleftIndex: row column
	//check matrix was allow to fill at topLeft
	public bool CheckBlockCanFillInBoardWithIndex(GameObject[,] blockMatrix, Vector2 topLeftIndex)
	{
		
		// Same rule as the int-matrix version, except that a non-null GameObject marks an occupied
		// piece cell.
		int i = (int)topLeftIndex.x;
		int j = (int)topLeftIndex.y;
		
		if (i >= 0 && i < matrixFill.GetLength(0) && j >= 0 && j < matrixFill.GetLength(1) &&
			(i + blockMatrix.GetLength(0) - 1) < matrixFill.GetLength(0) && (j + blockMatrix.GetLength(1) - 1) < matrixFill.GetLength(1))
		{
			bool isValid = true;
			
			for (i = 0; i < blockMatrix.GetLength(0); i++)
			{
				for (j = 0; j < blockMatrix.GetLength(1); j++)
				{
					GameObject pieceObj = blockMatrix[i, j];
					
					if (pieceObj)
					{
						if (!CheckTileIsEmpty((int)topLeftIndex.x + i, (int)topLeftIndex.y + j))
						{
							isValid = false;
							break;
						}
					}
				}
			}
			
			return isValid;
		}
		
		return false;
	}

	/// <summary>
	/// Commits the block at the cell under its top-left tile. Each non-null tile is handed to
	/// SetTileSelected, and its tag is set to "Tile" plus the block's shapeIndex.
	/// </summary>
	public void PlaceSelectedBlockInPosition(GameObject block)
	{
		ClearHighlightedTiles();
		
		Block blockScript = block.GetComponent<Block>();
		GameObject[,] blockMatrix = blockScript.matrix;
		
		Vector2 topLeftIndex = GetTopLeftIndexOfBlock(block);

		for (int i = 0; i < blockMatrix.GetLength(0); i++)
		{
			for (int j = 0; j < blockMatrix.GetLength(1); j++)
			{
				GameObject tile = blockMatrix[i, j];
				
				if (tile)
				{
					SetTileSelected(tile, (int)topLeftIndex.x + i, (int)topLeftIndex.y + j);
					
					tile.tag = "Tile" + blockScript.shapeIndex;
				}
			}
		}
	}

	/// <summary>
	/// Returns the block's own points plus the clear points. The clear points are also returned
	/// separately through clearedPoints. Line detection reads only matrixFill, so the block must
	/// already be placed.
	/// </summary>
	public int SetSelectedBlock(GameObject block, out int clearedPoints)
	{
		int points = 0;
		clearedPoints = 0;

		Block blockScript = block.GetComponent<Block>();

		points += blockScript.getPointScrored();

		//determine lines can clear
		clearedPoints = CheckFillRowsAndColumns(block);

		points += clearedPoints;

		// Posted on every placement, whatever the mode.
		NotificationCenter.DefaultCenter.PostNotification(this, "DecreaseBombCount");

		if (gameMode == GameController.GameMode.Bomb)
		{
			bombGenerateCount++;

			// Every fifth placement in Bomb mode puts a bomb on a random filled tile. Clearing has
			// already run, so only tiles that survived the clear are candidates. If none survive,
			// the counter still resets.
			if (bombGenerateCount == 5)
			{
				bombGenerateCount = 0;

				GameObject obj = RandomOneFilledTile();
				if (obj)
				{
					Tile tile = obj.GetComponent<Tile>();
					tile.SetHaveBomb();
				}
			}
		}
		return points;
	}
	
	/// <summary>
	/// Returns a random filled tile without a bomb, or null if no such tile exists.
	/// </summary>
	public GameObject RandomOneFilledTile()
	{
		int randomIndexI = 0;
		int randomIndexJ = 0;
		
		GameObject tmpTile = null;

		// no filled tile without a bomb: no bomb this time
		foreach (GameObject tileObj in matrixFill)
		{
			if (tileObj && !tileObj.GetComponent<Tile>().isHaveBomb)
			{
				tmpTile = tileObj;
			}
		}
		if (tmpTile == null)
		{
			return null;
		}
		
		// The scan above guarantees at least one candidate, so this retry loop ends. It re-draws
		// whenever it hits an empty cell or a cell that already has a bomb.
		do 
		{
			randomIndexI = UnityEngine.Random.Range (0, matrixFill.GetLength(0));
			randomIndexJ = UnityEngine.Random.Range(0, matrixFill.GetLength(1));
			
			tmpTile = matrixFill[randomIndexI, randomIndexJ];
			
			if (tmpTile && tmpTile.GetComponent<Tile>().isHaveBomb)
			{
				tmpTile = null;
			}
		} while (tmpTile == null);
		
		return tmpTile;
	}

	/// <summary>
	/// Returns the first block in the shared BlockList that fits anywhere, or null when none fits.
	/// Null is the game-over signal. Blocks are tried in list order, then cells, then rotations.
	/// </summary>
	public GameObject CheckGameOver()
	{
		ArrayList listBlock = GameController.sharedGameController.blockList.GetComponent<BlockList>().listBlocks;

		GameObject matchedBlock = null;

		foreach (GameObject obj in listBlock)
		{
			if (obj)
			{
				for (int i = 0; i < matrixFill.GetLength(0); i++)
				{
					for (int j = 0; j < matrixFill.GetLength(1); j++)
					{
						//Color mode -> case matrix rotatable
						if (GameController.gameMode == GameController.GameMode.CanRotate)
						{
							GameObject[,] blockMatrix = obj.GetComponent<Block>().matrix;

							// Tries the block's matrix and its three further 90-degree rotations
							// at each origin, without changing the block itself.
							for (int rotation = 0; rotation <= 3; rotation++)
							{
								if (CheckBlockCanFillInBoardWithIndex(blockMatrix, new Vector2(i, j)))
								{
									return obj;
								}

								blockMatrix = Block.GetRotateBy90Matrix(blockMatrix);
							}
						} 
						else
						{
							bool isReadyToFill = CheckBlockCanFillInBoardWithIndex(obj, new Vector2(i, j));

							if (isReadyToFill)
							{
								return obj;
							}
						}
					}
				}
			}
		}

		return matchedBlock;
	}

	/// <summary>
	/// Finds the full lines touched by the block, starts their removal and empties their cells in
	/// matrixFill. It returns the points for the clear. The tiles themselves are destroyed later,
	/// by the animation callback.
	/// </summary>
	public int CheckFillRowsAndColumns(GameObject block)
	{
		waitTime = 0f;
		
		int points = 0;
		int numDots = 0; // num tile unit
		int bombCount = 0;

		// A "row" here is a fixed first index i, which InitBoard lays out as a vertical line of
		// tiles on screen. A "column" is a fixed j.
		int[] filledRows = CheckBlockFillAnyRows(block);
		int[] filledColumns = CheckBlockFillAnyColumns(block);
		Vector2 blockRect = GetTopLeftIndexOfBlock(block);
		bool isExplode = false;

		// In DoubleCross, a move that completes at least one row and one column empties the whole
		// board. Every tile uses the same delay order 7.
		if (gameMode == GameController.GameMode.DoubleCross && filledRows.Length > 0 && filledColumns.Length > 0)
		{
			//Remove all field
			for (int i = 0; i < matrixFill.GetLength(0); i++)
			{
				for (int j = 0; j < matrixFill.GetLength(1); j++)
				{
					GameObject tileObj = matrixFill[i, j];

					if (tileObj == null)
					{
						continue;
					}

					Tile tileScript = tileObj.GetComponent<Tile>();

					bombCount += tileScript.bombCount;
					numDots += (tileScript.myNumDots + 1);
					// On the 7-wide board this gives a 0.5 s shrink, and waitTime becomes 7 × 0.1
					// = 0.7 s.
					RunRemoveTileEffect(i, j, 7);
					waitTime = 7f * deltaTime;

					matrixFill[i, j] = null;
				}
			}

			points += CalculatePointsAndPlaySound(filledRows.Length, filledColumns.Length, numDots, bombCount);

			return points;
		}

		// Largest delay order used, later turned into waitTime.
		int maxDeltaj = 0;

		foreach(int blockRow in filledRows)
		{
			// Each tile's delay grows with its distance from the block's top-left j. Tiles near
			// the block vanish first and the wave spreads outward.
			int j = (int)blockRect.y;

			for (int i = 0; i < matrixFill.GetLength(1); i++)
			{
				GameObject tileObj = matrixFill[blockRow, i];
				int deltaj = -1;

				if (i >= j)
				{
					deltaj = i - j;
				} 
				else
				{
					deltaj = j - i;
				}

				// The line was detected as full, so every cell in it is non-null here.
				Tile tileScript = tileObj.GetComponent<Tile>();

				if (tileScript.isHaveBomb)
				{
					isExplode = true;
				}
				
				bombCount += tileScript.bombCount;
				numDots += (tileScript.myNumDots + 1);
				RunRemoveTileEffect(blockRow, i, deltaj + 1);

				if (deltaj + 1 > maxDeltaj)
				{
					maxDeltaj = deltaj + 1;
				}
			}
		}

		foreach (int blockColumn in filledColumns)
		{
			// Cells shared with a full row are skipped here. That keeps their dots and bombs from
			// being counted twice.
			int i = (int)blockRect.x;

			for (int j = 0; j < matrixFill.GetLength(0); j++)
			{
				GameObject tileObj = matrixFill[j, blockColumn];
				int deltai = -1;

				// already counted with its row
				if (System.Array.IndexOf(filledRows, j) >= 0)
				{
					continue;
				}

				if (j >= i)
				{
					deltai = j - i;
				} 
				else
				{
					deltai = i - j;
				}

				Tile tileScript = tileObj.GetComponent<Tile>();
				
				if (tileScript.isHaveBomb)
				{
					isExplode = true;
				}

				bombCount += tileScript.bombCount;
				numDots += (tileScript.myNumDots + 1);
				RunRemoveTileEffect(j, blockColumn, deltai + 1);

				matrixFill[j, blockColumn] = null;

				if (deltai + 1 > maxDeltaj)
				{
					maxDeltaj = deltai + 1;
				}
			}
		}

		//here: remove filled row
		foreach(int blockRow in filledRows)
		{
		    for (int j = 0; j < matrixFill.GetLength(1); j++)
			{
				matrixFill[blockRow, j] = null;
			}
		}

		if (isExplode)
		{
			AudioManager.PlaySound(AudioManager.Instance().bombCancel);
		}

		points += CalculatePointsAndPlaySound(filledRows.Length, filledColumns.Length, numDots, bombCount);

		// For example, a farthest delay order of 6 on a 10-wide board gives waitTime 6 × 0.07 =
		// 0.42 s.
		waitTime = maxDeltaj * deltaTime;

		return points;
	}

	/// <summary>
	/// Untags the tile, marks it removed and shrinks it to zero with a bounce ease. When the shrink
	/// completes, TileScaleToComplete destroys the tile. delayOrder lengthens the shrink rather
	/// than delaying its start.
	/// </summary>
	private void RunRemoveTileEffect(int i, int j, int delayOrder)
	{
		GameObject tileFill = matrixFill[i, j];
		iTween.Stop(tileFill);

		if (tileFill == null)
		{
			return;
		}

		// leaving the board: out of its Double Cross group
		tileFill.tag = "Untagged";
			
		Hashtable hash = new Hashtable();
		hash.Add("i", i);
		hash.Add("j", j);
		hash.Add("Tile", tileFill);

		Tile tileScript = tileFill.GetComponent<Tile>();
		tileScript.SetRemoved();

		// Duration is delayOrder × 0.5 / width. For example, order 4 on a 10-wide board lasts 0.2
		// s.
		iTween.ScaleTo(tileFill, iTween.Hash(
			"scale", Vector3.zero,
			"time", delayOrder * 0.5f / matrixFill.GetLength(0),
			"onComplete", "TileScaleToComplete",
			"onCompleteParams", hash,
			"onCompleteTarget", this.gameObject,
            "easeType", iTween.EaseType.easeInOutBounce));
	}

	/// <summary>
	/// Variant that treats an empty cell as filled if the block would cover it there. This predicts
	/// the lines a block would complete before it is placed.
	/// </summary>
	public int[] CheckBlockFillAnyRows2(GameObject block)
	{
		List<int> indexList = new List<int>();
		
		Block blockScript = block.GetComponent<Block>();
		
		Vector2 topLeftIndex = GetTopLeftIndexOfBlock(block);

		for (int i = 0; i < blockScript.matrix.GetLength(0); i++)
		{
			bool isFilledRow = true;
			
			//rowIndex
			int tmp_i = (int)topLeftIndex.x + i;
			
			for (int j = 0; j < matrixFill.GetLength(1); j++)
			{
				int tmp_j = j - (int)topLeftIndex.y;

				if (CheckTileIsEmpty (tmp_i, j))
				{
					// The block-covered case leaves isFilledRow unchanged.
					if (tmp_j >= 0 && tmp_j < blockScript.matrix.GetLength(1) && blockScript.matrix[i, tmp_j] != null)
					{
					}
					else
					{
						isFilledRow = false;
						break;
					}
				}
			}

			if (isFilledRow)
			{
				indexList.Add(tmp_i);
			}
		}
		
		return indexList.ToArray();
		
	}

	/// <summary>
	/// Column counterpart of CheckBlockFillAnyRows2, predicting completed columns before placement.
	/// </summary>
	public int[] CheckBlockFillAnyColumns2(GameObject block)
	{
		List<int> indexList = new List<int>();
		
		Block blockScript = block.GetComponent<Block>();
		
		Vector2 topLeftIndex = GetTopLeftIndexOfBlock(block);
		
		for (int i = 0; i < blockScript.matrix.GetLength(1); i++)
		{
			bool isFilledColumn = true;
			
			//columnIndex
			int tmp_j = (int)topLeftIndex.y + i;
			
			for (int j = 0; j < matrixFill.GetLength(0); j++)
			{
				int tmp_i = j - (int)topLeftIndex.x;

				if (CheckTileIsEmpty(j, tmp_j))
				{
					if (tmp_i >= 0 && tmp_i < blockScript.matrix.GetLength(0) && blockScript.matrix[tmp_i, i] != null)
					{}
					else
					{
						isFilledColumn = false;
						break;
					}
				}
			}
			
			if (isFilledColumn)
			{
				indexList.Add(tmp_j);
			}
		}
		
		return indexList.ToArray();
	}

	/// <summary>
	/// Checks only the rows the block spans. A row counts as full when no cell in it reads empty in
	/// matrixFill.
	/// </summary>
	public int[] CheckBlockFillAnyRows(GameObject block)
	{
		List<int> indexList = new List<int>();
		
		Block blockScript = block.GetComponent<Block>();

		Vector2 topLeftIndex = GetTopLeftIndexOfBlock(block);

		for (int i = 0; i < blockScript.matrix.GetLength(0); i++)
		{
			bool isFilledRow = true;
			
			//rowIndex
			int tmp_i = (int)topLeftIndex.x + i;
			
			for (int j = 0; j < matrixFill.GetLength(1); j++)
			{
				if (CheckTileIsEmpty (tmp_i, j))
				{
					isFilledRow = false;
					break;
				}
			}

			if (isFilledRow)
			{
				indexList.Add(tmp_i);
			}
		}

		return indexList.ToArray();
		
	}

	/// <summary>
	/// Checks only the columns the block spans, against the current contents of matrixFill.
	/// </summary>
	public int[] CheckBlockFillAnyColumns(GameObject block)
	{
		List<int> indexList = new List<int>();
		
		Block blockScript = block.GetComponent<Block>();
		
		Vector2 topLeftIndex = GetTopLeftIndexOfBlock(block);
		
		for (int i = 0; i < blockScript.matrix.GetLength(1); i++)
		{
			bool isFilledColumn = true;
			
			//columnIndex
			int tmp_j = (int)topLeftIndex.y + i;
			
			for (int j = 0; j < matrixFill.GetLength(0); j++)
			{
				if (CheckTileIsEmpty(j, tmp_j))
				{
					isFilledColumn = false;
					break;
				}
			}
			
			if (isFilledColumn)
			{
				indexList.Add(tmp_j);
			}
		}
		
		return indexList.ToArray();
	}

	/// <summary>
	/// Computes the clear points from the line counts and plays the sound for the total number of
	/// lines.
	/// </summary>
	private int CalculatePointsAndPlaySound(int numRows, int numCols, int totalNumDots, int totalBombCounter)
	{
		int points = 0;

		int totalNumFilledLines = numRows + numCols;

        if (gameMode == GameController.GameMode.DoubleCross)
        {
			// DoubleCross scores 10 plus a rate per dot that depends on the row/column
			// combination. For example, one row and one column with 20 dots gives 10 + 125 × 20 =
			// 2510. Bomb counts are ignored in this branch.
			if (numCols + numRows == 0)
			{
				points += 10;
			}
			else if ((numCols == 0 && numRows == 1) || (numCols == 1 && numRows == 0))
			{
				points += 10 + 25 * totalNumDots;
			}
			else if ((numCols == 0 && numRows == 2) || (numCols == 2 && numRows == 0))
			{
				points += 10 + 75 * totalNumDots;
			}
			else if ((numCols == 0 && numRows == 3) || (numCols == 3 && numRows == 0) || (numCols == 1 && numRows == 1))
			{
				points += 10 + 125 * totalNumDots;
			}
			else if ((numCols == 2 && numRows == 1) || (numCols == 1 && numRows == 2))
			{
				points += 10 + 200 * totalNumDots;
			}
			else if ((numCols == 0 && numRows == 4) || (numCols == 4 && numRows == 0) || (numCols == 2 && numRows == 2))
			{
				points += 10 + 250 * totalNumDots;
			}
			else if ((numCols == 1 && numRows == 3) || (numCols == 3 && numRows == 1))
			{
				points += 10 + 375 * totalNumDots;
			}
			else if ((numCols == 2 && numRows == 3) || (numCols == 3 && numRows == 2))
			{
				points += 10 + 500 * totalNumDots;
			}
			else if ((numCols == 1 && numRows == 4) || (numCols == 4 && numRows == 1))
			{
				points += 10 + 625 * totalNumDots;
			}
			else
			{
				points += 10 + 1250 * totalNumDots;
			}
        } else
        {
            // Other modes score by total lines only: 1→10, 2→30, 3→60, 4→100, 5→150, and 6 or
            // more→210. Each bomb count adds 10 more, so 3 lines with bombCount 2 give 80.
            switch (totalNumFilledLines)
            {
            case 0:
                points = 0;
                break;
            case 1:
                points = 10;
                break;
            case 2:
                points = 30;
                break;
            case 3:
                points = 60;
                break;
            case 4:
                points = 100;
                break;
            case 5:
                points = 150;
                break;
            default:
                points = 210;
                break;
            }
            //Bomb counter
            points += (totalBombCounter * 10);
        }

		PlayFillLineSoundWithNumLines(totalNumFilledLines);

		return points;
	}

	/// <summary>
	/// Does nothing with sound off or when no lines were filled. Otherwise one clip is picked at
	/// random from each of two sets for the level (1, 2, or 3 and more) and both play together.
	/// </summary>
	private void PlayFillLineSoundWithNumLines(int numLines)
	{
		if (GameData.GetSharedGamedata().isSoundOff)
		{
			return;
		}

		if (numLines == 0)
		{
			return;
		}

		AudioClip[] arr = null;
		AudioClip[] arr2 = null;

		switch (numLines)
		{
			case 0:
				break;
			case 1:
				arr = AudioManager.Instance().collapseLevel1_1;
				arr2 = AudioManager.Instance().collapseLevel1_2;
				break;
			case 2:
				arr = AudioManager.Instance().collapseLevel2_1;
				arr2 = AudioManager.Instance().collapseLevel2_2;
				break;
			default:
				arr = AudioManager.Instance().collapseLevel3_1;
				arr2 = AudioManager.Instance().collapseLevel3_2;
				break;
		}

		// The integer Random.Range excludes its upper bound, so every index is valid for a
		// non-empty array.
		AudioClip sound1 = arr[UnityEngine.Random.Range(0, arr.Length)];
		AudioClip sound2 = arr2[UnityEngine.Random.Range(0, arr2.Length)];

		audioSourceFill1.PlayOneShot(sound1);
		audioSourceFill2.PlayOneShot(sound2);
	}

	/// <summary>
	/// Called by name from iTween's onComplete in RunRemoveTileEffect. Renaming it would break that
	/// callback.
	/// </summary>
	void TileScaleToComplete(Hashtable param)
	{
		Destroy((GameObject)param["Tile"]);
	}
	
	/// <summary>
	/// Tints each in-grid background under the block's tiles with the block tile's sprite and a
	/// lighter color. It records each one in highlightedTiles so that ClearHighlightedTiles can
	/// restore it.
	/// </summary>
	public void HighlightForSelectedBlock(GameObject block)
	{
		Vector2 topLeftIndex = GetTopLeftIndexOfBlock(block);

		Block blockScript = block.GetComponent<Block>();

		Color lighterColor = Color.white;
		bool isLighterColorGot = false;
		
		for (int i = 0; i < blockScript.matrix.GetLength(0); i++)
		{
			for (int j = 0; j < blockScript.matrix.GetLength(1); j++)
			{
				if (blockScript.matrix[i, j] != null)
				{
					int _i = (int)topLeftIndex.x + i;
					int _j = (int)topLeftIndex.y + j;
					
					if (_i >= 0 && _i < matrix.GetLength(0) && _j >= 0 && _j < matrix.GetLength(1))
					{
						GameObject tileBgir = matrix[_i, _j];
						SpriteRenderer tileBgrSpriteRenderer = tileBgir.GetComponent<SpriteRenderer>();
						SpriteRenderer spriteRenderer = blockScript.matrix[i, j].GetComponent<SpriteRenderer>();

						//First only
						if (isLighterColorGot == false)
						{
							// The color comes from the first occupied block cell only, so all
							// highlighted cells share one tint.
							lighterColor = Utilities.getLighterColor(spriteRenderer.color);
							isLighterColorGot = true;
						}


						tileBgrSpriteRenderer.color = lighterColor;
						tileBgrSpriteRenderer.sprite = spriteRenderer.sprite;
						
						highlightedTiles.Add(tileBgir);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Restores every recorded background to the theme's look and empties the list.
	/// </summary>
	public void ClearHighlightedTiles()
	{
		foreach (GameObject tileBgr in highlightedTiles)
		{
			ThemeModeController.GetTileBgrObject(tileBgr);
		}
		
		highlightedTiles.Clear();
	}

	//Bomb warning
	public void Explose()
	{
		// Plays the explosion, hides the bomb canvas and shakes the board for 1.5 s. iTween then
		// calls GameOverByBombExplode by name, so that method's name must stay.
		AudioManager.PlaySound(AudioManager.Instance().bombExploded);
		GameController.sharedGameController.bombCanvas.gameObject.SetActive(false);
        iTween.ShakePosition(gameObject, iTween.Hash("amount", new Vector3(1f, 1f), "time", 1.5f, "onComplete", "GameOverByBombExplode", "onCompleteTarget", gameObject));
	}

	public void GameOverByBombExplode()
	{
		GameController.sharedGameController.GameOver(bombExploded:true);
	}

	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Shows a line marker for each listed index and fades out any marker whose index is no longer
	/// listed. Existing markers stay as they are, so repeated calls do not re-spawn or re-fade
	/// them.
	/// </summary>
	public void HighlightRowsAndColsCanClear(int[] rows, int[] cols)
	{
		//Cols
		for (int i = 0; i < listLineVerFlag.Length; i++)
		{
			bool isMatched = false;

			foreach (int index in rows)
			{
				if (i == index)
				{
					isMatched = true;
					break;
				}
			}

			if (isMatched)
			{
				// Vertical markers are indexed by the "rows" values, meaning first indices,
				// because those lines run vertically on screen.
				if (listLineVerFlag[i] == null)
				{
					GameObject obj = Instantiate(lineVerPrefab);

					if (ThemeModeController.IsDayMode())
					{
						obj.GetComponent<SpriteRenderer>().color = new Color(200/255f, 200/255f, 200/255f, 100/255f);
					}
					else
					{
						obj.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 100f / 255f);
					}

					Vector3 objScale = obj.transform.localScale;
					obj.transform.localScale = new Vector3(tileScale, objScale.y, objScale.z);
					
					// Centred at world y 0 and at the x of cell [i, 0]. The scale across the line
					// is set to tileScale.
					obj.transform.position = new Vector3(matrix[i, 0].transform.position.x, 0f);

					iTween.FadeFrom(obj, iTween.Hash("alpha", 1f, "amount", 0f, "time", 0.2f, "easeType", iTween.EaseType.linear));

					listLineVerFlag[i] = obj;
				}
			}
			else
			{
				if (listLineVerFlag[i] != null)
				{
					RemoveLine(listLineVerFlag[i]);
					listLineVerFlag[i] = null;
				}
			}
		}

		//Rows
		for (int i = 0; i < listLineHozFlag.Length; i++)
		{
			bool isMatched = false;
			
			// Horizontal markers follow the "cols" values, sitting at the world y of cell [0, i].
			foreach (int index in cols)
			{
				if (i == index)
				{
					isMatched = true;
					break;
				}
			}
			
			if (isMatched)
			{
				if (listLineHozFlag[i] == null)
				{
					GameObject obj = Instantiate(lineHozPrefab);

					if (ThemeModeController.IsDayMode())
					{
						obj.GetComponent<SpriteRenderer>().color = new Color(200/255f, 200/255f, 200/255f, 1f);
					}
					else
					{
						obj.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 100f / 255f);
					}

					Vector3 objScale = obj.transform.localScale;
					obj.transform.localScale = new Vector3(objScale.x, tileScale, objScale.z);
					
					obj.transform.position = new Vector3(0f, matrix[0, i].transform.position.y);
					iTween.FadeFrom(obj, iTween.Hash("alpha", 1f, "amount", 0f, "time", 0.2f, "easeType", iTween.EaseType.linear));

					listLineHozFlag[i] = obj;
				}
			}
			else
			{
				if (listLineHozFlag[i] != null)
				{
					RemoveLine(listLineHozFlag[i]);
					listLineHozFlag[i] = null;
				}
			}
		}

	}

	/// <summary>
	/// Fades out and forgets every current line marker, leaving both arrays all null.
	/// </summary>
	public void HideAllCanClearHighlights()
	{
		//Cols
		for (int i = 0; i < listLineVerFlag.Length; i++)
		{
			if (listLineVerFlag[i] != null)
			{
				RemoveLine(listLineVerFlag[i]);
				listLineVerFlag[i] = null;
			}
		}
		
		//Rows
		for (int i = 0; i < listLineHozFlag.Length; i++)
		{
			if (listLineHozFlag[i] != null)
			{
				RemoveLine(listLineHozFlag[i]);
				listLineHozFlag[i] = null;
			}
		}
		
	}

	/// <summary>
	/// Fades the marker to zero over 0.2 s. InActiveGameObject, called back by name, then destroys
	/// it.
	/// </summary>
	void RemoveLine(GameObject lineObj)
	{
		Hashtable hash = new Hashtable();
		hash.Add("GameObject", lineObj);
		iTween.FadeTo(lineObj, iTween.Hash("alpha", 0f, "amount", 0f, "time", 0.2f, "easeType", iTween.EaseType.linear, "onCompleteParams", hash, "onComplete", "InActiveGameObject", "onCompleteTarget", gameObject));
	}

	/// <summary>
	/// Destroys the faded marker passed through the iTween callback parameters.
	/// </summary>
	void InActiveGameObject(Hashtable param)
	{
		Destroy((GameObject)param["GameObject"]);
	}
}

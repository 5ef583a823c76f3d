/*
 * Represents one rectangular rock block on the map grid, hanging from the ceiling when isUp is set
 * and rising from the floor otherwise. InitWith turns grid coordinates into a world-space centre,
 * resizes the collider and quad mesh, maps the shared stage texture, and rebuilds the ceiling or
 * floor strip and the hint effect; the Demolish methods and SetGridY reshape a block by calling
 * InitWith again. LoadTheme has to run first, because the textures and theme ID are static and
 * shared by every rock. The camera tests compare the block's grid span with the main camera's view
 * width.
 */
using UnityEngine;
using System.Collections;

public class Rock : MonoBehaviour {
	
	public		InactiveCB	OnInactivated;
	public delegate void		InactiveCB();
	
	/// <summary>
	/// Grid cell at the block's top-left; leftUpGridY is the top row, and the block extends
	/// gridHeight rows below it.
	/// </summary>
	private		int		leftUpGridX;
	private		int		leftUpGridY;
	private		int		gridWidth;
	private		int		gridHeight;
	public		int		maxGridOffsetY;
	
	private		float	width;
	private		float	height;
	
	private		float	x;
	private		float	y;
	/// <summary>
	/// offsetY is the shift set through SetOffsetY, offsetY2 a second shift animated by the
	/// coroutine, and the two are added when the transform is placed.
	/// </summary>
	private		float	offsetY;
	private		float	offsetY2;
	
	private		int		gridBaseY;
	
	private		bool	isUp;
	private		bool	isHalf;
	private		bool	isHole;
	private		bool	showHint;
	
	private		bool	isActive = false;
	
	[HideInInspector]
	public		Rock	rightRock;
	[HideInInspector]
	public		Rock	leftRock;
	[HideInInspector]
	public		Rock	counterRock;
	
	public		GameObject	floorObject;
	public		GameObject	effectObject;
	
	private		float	nextWidth;
	private		float	nextHeight;
	private		float	nextRemainTime;
	
	/// <summary>
	/// Shared by all rocks; set by LoadTheme and read by InitWith and UpdateFloorObject.
	/// </summary>
	private		static	Texture		currentTexture;
	private		static	Texture		currentCeilTexture;
	private		static	Texture		currentFloorTexture;
	
	private		static	int			currentThemeID;
	
	/// <summary>
	/// Strip heights in world units, indexed by currentThemeID, so theme IDs must lie between 0 and
	/// 4.
	/// </summary>
	private static float[]	ceilHeights = new float[] {
		0.1f, 0.17f, 0.16f, 0.17f, 0.1f
	};

	private		static	float[]	floorHeights = new float[] {
		0.1f, 0.2f, 0.16f, 0.17f, 0.1f
	};
	
	public float GetX() {
		return x;
	}
	
	public int GetLeftUpGridX() {
		return leftUpGridX;
	}
	
	public int GetLeftUpGridY() {
		return leftUpGridY;
	}
	
	public int GetGridWidth() {
		return gridWidth;
	}
	
	public int GetGridHeight() {
		return gridHeight;
	}
	
	public int GetGridHeight2() {
		return gridHeight - maxGridOffsetY;
	}
	
	public float GetBaseY() {
		return gridBaseY;
	}
	
	public bool IsUp() {
		return isUp;
	}
	
	public bool IsHalf() {
		return isHalf;
	}
	
	public bool IsHole() {
		return isHole;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	public bool IsActive() {
		return isActive;
	}
	
	public void SetActive(bool isActive) {
		this.isActive = isActive;
		gameObject.SetActive(isActive);
	}
    
    public static void LoadTheme(int themeID) {
		currentTexture = Resources.Load(string.Format("bg_{0}_stage", themeID), typeof(Texture2D)) as Texture;
		currentCeilTexture = Resources.Load(string.Format("bg_{0}_stage_ceiling", themeID), typeof(Texture2D)) as Texture;
		currentFloorTexture = Resources.Load(string.Format("bg_{0}_stage_floor", themeID), typeof(Texture2D)) as Texture;
		currentThemeID = themeID;
	}
    
	public static Texture GetTexture() {
		return currentTexture;
	}
	
	/// <summary>
	/// Shortens the block from the bottom by one row when it is half-height and by two otherwise,
	/// keeping the top row, and rebuilds it as not half, with no hint and offsetY reset to 0.
	/// </summary>
	public void Demolish() {
		InitWith (leftUpGridX, leftUpGridY, gridWidth, isHalf ? gridHeight-1 : gridHeight-2, gridBaseY, 0f, isUp, isHole, false, false);
	}
	
	/// <summary>
	/// Lets DemolishUp or DemolishDown act only once per shape; InitWith clears it, which is why
	/// each of them sets it after its own InitWith call.
	/// </summary>
	private bool isHammered = false;
	
	/// <summary>
	/// Keeps the top row and drops the bottom two, e.g. rows 10 down to 6 become rows 10 down to 8;
	/// offsetY is saved first because InitWith resets it to 0.
	/// </summary>
	public void DemolishUp() {
		if (isHammered) {
			return;
		}
		
		float	offsetY = this.offsetY;
		InitWith (leftUpGridX, leftUpGridY, gridWidth, gridHeight-2, gridBaseY, 0f, isUp, isHole, false, false);
		SetOffsetY(offsetY);
		
		isHammered = true;
	}
	
	/// <summary>
	/// Lowers the top row by one and shrinks the height by one, so the bottom edge stays put and
	/// only the top row goes; offsetY returns to 0.
	/// </summary>
	public void DemolishDown() {
		if (isHammered) {
			return;
		}
		
		InitWith (leftUpGridX, leftUpGridY-1, gridWidth, gridHeight-1, gridBaseY, 0f, isUp, isHole, false, false);
		
		isHammered = true;
	}
    
    public void SetGridY(int newGridY) {
        InitWith (leftUpGridX, newGridY, gridWidth, gridHeight, gridBaseY, offsetY, isUp, isHole, isHalf, false);
    }
    
	public void InitWith (int leftUpGridX, int leftUpGridY, int gridWidth, int gridHeight, int gridBaseY,
		float offsetY, bool isUp, bool isHole, bool isHalf, bool showHint) {
		
		this.leftUpGridX = leftUpGridX;
		this.leftUpGridY = leftUpGridY;
		this.gridWidth = gridWidth;
		this.gridHeight = gridHeight;
		
		this.gridBaseY = gridBaseY;
		
		// x is the middle of the grid span, and y lies half a block below the top row, shifted by
		// gridBaseY. Example: leftUpGridX 2 and gridWidth 4 give x = 4 cells; leftUpGridY 6,
		// gridHeight 4 and gridBaseY 1 give y = 5 cells, each times Map.GRID_SCALE.
		x = (leftUpGridX + gridWidth * 0.5f) * Map.GRID_SCALE;
		y = (leftUpGridY - gridHeight * 0.5f + gridBaseY) * Map.GRID_SCALE;
		this.isUp = isUp;
		this.isHole = isHole;
		this.isHalf = isHalf;
		this.showHint = showHint;
		
		// Neighbour links are dropped on every rebuild and must be set again afterwards.
		rightRock = null;
		leftRock = null;
		counterRock = null;
		
		offsetY2 = 0f;
		
		SetOffsetY(offsetY);

		nextRemainTime = -1f;
		
		BoxCollider2D	collider = gameObject.transform.GetComponent<BoxCollider2D>();
		
		width = gridWidth * Map.GRID_SCALE;
		height = gridHeight * Map.GRID_SCALE;
		
		collider.size = new Vector2(width, height);
		
		Mesh	mesh = gameObject.transform.GetComponent<MeshFilter>().mesh;
		
		// Vertices are centred on the transform, so the mesh covers the same width by height area
		// as the collider.
		Vector3[]	vertices = new Vector3[4];
		vertices[0] = new Vector3(-width / 2f, -height / 2f, 0f);
		vertices[1] = new Vector3(width / 2f, height / 2f, 0f);
		vertices[2] = new Vector3(width / 2f, -height / 2f, 0f);
		vertices[3] = new Vector3(-width / 2f, height / 2f, 0f);
		
		mesh.vertices = vertices;
		
		float	CAMERA_SCALE = GameController.CAMERA_SCALE;
		
		// Scale and offset both divide world size or position by the screen size, so the texture
		// tiles by world position instead of restarting in each block.
		float	scaleX = CAMERA_SCALE * width / (GameController.SCREEN_WIDTH);
		float	scaleY = CAMERA_SCALE * height / (GameController.SCREEN_HEIGHT);
		
		float	texX = CAMERA_SCALE * x / (GameController.SCREEN_WIDTH);
		float	texY = CAMERA_SCALE * (y + offsetY) / GameController.SCREEN_HEIGHT;
		
		if (renderer.material.mainTexture != currentTexture) {
			renderer.material.mainTexture = currentTexture;
		}
    
		renderer.material.mainTextureOffset = new Vector2(texX, texY);
		renderer.material.mainTextureScale = new Vector2(scaleX, scaleY);
		renderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
		
		mesh.RecalculateBounds();
    
		SetActive(true);
		
		UpdateFloorObject();
		
		UpdateEffectObject(showHint);

		isHammered = false;
	}
	
	public void UpdateEffectObject(bool showHint) {
		this.showHint = showHint;
		
		// The hint shows only on holes. On a ceiling block it sits at the bottom edge and fades
		// with the slam count (0 gives alpha 1, 1 gives 0.6, 2 gives 0.3, higher counts stay at
		// 1); on a floor block it sits at the top edge.
		if (showHint && isHole) {
			effectObject.SetActive(true);
			
			tk2dSprite	sprite = effectObject.GetComponent<tk2dSprite>();
			
			if (isUp) {
				sprite.SetSprite("actor_03_skill_fx_0");
				sprite.transform.localPosition = new Vector3(0f, -(gridHeight * 0.5f) * Map.GRID_SCALE, 0f);
				
				float alpha = 1f;
				int slamCount = GameController.Instance.GetSlamCount();
				if (slamCount == 0) {
					alpha = 1f;
				} else if (slamCount == 1) {
					alpha = 0.6f;
				} else if (slamCount == 2) {
					alpha = 0.3f;
				}
				
				sprite.color = new Color(1f, 1f, 1f, alpha);
			} else {
				sprite.SetSprite("actor_03_skill_fx_1");
				sprite.transform.localPosition = new Vector3(0f, gridHeight * 0.5f * Map.GRID_SCALE, 0f);
			}
		} else {
			effectObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Builds a thin strip along the block's open edge: the bottom for a ceiling block, sized from
	/// ceilHeights, and the top for a floor block, sized from floorHeights. Only the horizontal
	/// texture scale follows the width, so the strip repeats along X and maps once vertically.
	/// </summary>
	public void UpdateFloorObject() {
		Mesh	mesh = floorObject.transform.GetComponent<MeshFilter>().mesh;
		
		float bottomY;
		float topY;
		
		if (isUp) {
			bottomY = -height * 0.5f + ceilHeights[currentThemeID];
			topY = -height * 0.5f;
		} else {
			bottomY = height * 0.5f;
			topY = height * 0.5f - floorHeights[currentThemeID];
		}
		
		Vector3[]	vertices = new Vector3[4];
		vertices[0] = new Vector3(-width / 2f, topY, 0f);
		vertices[1] = new Vector3(width / 2f, bottomY, 0f);
		vertices[2] = new Vector3(width / 2f, topY, 0f);
		vertices[3] = new Vector3(-width / 2f, bottomY, 0f);
		
		mesh.vertices = vertices;
		
		float	CAMERA_SCALE = GameController.CAMERA_SCALE;
		
		float	scaleX = CAMERA_SCALE * width / (145f);
		float	scaleY = 1f;
		
		
		Texture	texture = isUp ? currentCeilTexture : currentFloorTexture;
		
		if (floorObject.renderer.material.mainTexture != texture) {
			floorObject.renderer.material.mainTexture = texture;
		}
    
		floorObject.renderer.material.mainTextureOffset = new Vector2(0f, 0f);
		floorObject.renderer.material.mainTextureScale = new Vector2(scaleX, scaleY);
		floorObject.renderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
		
		mesh.RecalculateBounds();
	}
    
    /// <summary>
    /// Applies the shared textures after LoadTheme, rebuilding the strip only when the stage
    /// texture has changed.
    /// </summary>
    public void UpdateTheme(int themeID) {
        if (renderer.material.mainTexture != currentTexture) {
			renderer.material.mainTexture = currentTexture;
            UpdateFloorObject();
		}
    }
	
	public void SetOffsetY2 (float offsetY2) {
		this.offsetY2 = offsetY2;
	}
	
	public float GetOffsetY2() {
		return offsetY2;
	}
	
	/// <summary>
	/// offsetY2 only reaches the transform here, so changes made by the coroutine show up on the
	/// next SetOffsetY call.
	/// </summary>
	public void SetOffsetY (float offsetY) {
		this.offsetY = offsetY;
		
		gameObject.transform.position = new Vector3(x, y + offsetY + offsetY2, -1f);
	}
	
	/// <summary>
	/// Tests only the player's x against the block's horizontal span, with both edges included.
	/// </summary>
	public bool HavePlayer(Hero player) {
		float		playerX = player.gameObject.transform.position.x;
		
		if (playerX >= leftUpGridX * Map.GRID_SCALE && playerX <= (leftUpGridX + gridWidth) * Map.GRID_SCALE) {
			return true;
		}
		
		return false;
	}
	
	public void SetOffsetAfter (float offset, float after, float during) {
		StartCoroutine(SetOffsetY2(offset, after, during));
	}
	
	/// <summary>
	/// Resets offsetY2 to 0, waits after seconds, then moves it at a constant rate so it reaches
	/// offset in about during seconds; the loop runs only while offsetY2 is above the target, so a
	/// zero or positive offset is applied at once. Example: offset -2 and during 0.5 give -4 per
	/// second. At the end the block stops being a hole.
	/// </summary>
	IEnumerator SetOffsetY2 (float offset, float after, float during) {
		offsetY2 = 0f;
		yield return new WaitForSeconds(after);
		
		float	vel = offset / during;
		while (offsetY2 > offset) {
			offsetY2 += vel * Time.deltaTime;
			yield return null;
		}
		
		offsetY2 = offset;
		
		isHole = false;
	}
	
	/// <summary>
	/// True when the right edge, extended by buffer cells, lies left of the camera's left view
	/// edge.
	/// </summary>
	public bool IsLeftOut(int buffer = 0) {
		if ((leftUpGridX + gridWidth + buffer) * Map.GRID_SCALE < Camera.main.transform.position.x - GameController.VIEW_WIDTH / 2f) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// True once the right edge is inside the camera's right view edge, so no part of the block is
	/// still beyond the right side.
	/// </summary>
	public bool IsRightIn() {
		if ((leftUpGridX + gridWidth) * Map.GRID_SCALE < Camera.main.transform.position.x + GameController.VIEW_WIDTH / 2f) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// False only when the block lies wholly left or wholly right of the view.
	/// </summary>
	public bool IsInCamera() {
		if ((leftUpGridX + gridWidth) * Map.GRID_SCALE < Camera.main.transform.position.x - GameController.VIEW_WIDTH / 2f) {
			return false;
		}
		if (leftUpGridX * Map.GRID_SCALE > Camera.main.transform.position.x + GameController.VIEW_WIDTH / 2f) {
			return false;
		}
		return true;
	}
}

/*
 * Places a rectangular cell template on the shared grid field held by GFieldService's controller,
 * and keeps that placement in step with the object's position. The template is a row-major bool
 * mask of templateHeight × templateWidth cells. From the mask come _template (the filled indexes),
 * _templateCell (one cell type per cell) and a one-cell padding ring. Start or ComponentStageInit
 * builds these and registers the item with SetGFieldItem; edit-mode moves go through MoveItem, and
 * NormalizePosition unsets and then sets the item and its gFieldChildren again. The disallowed
 * cell lists feed IsAllowedPosition and the gizmo drawing, and destroy unsets the item.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using static RawGField;
using Service;

public class GFieldItem : BaseBehaviour
{
	#region Editor Properties

	[HideInInspector]
	public bool turnedOn = true;

	/// <summary>
	/// Тип поля
	/// </summary>
	public GameCellType _itemType;

	/// <summary>
	/// Типы поля с которыми можно пересекаться
	/// </summary>
	public List<GameCellType> _allowedOverlapped;

	/// <summary>
	/// Типы поля с которыми нельзя пересекаться
	/// </summary>
	public List<GameCellType> _disallowedOverlapped;

	public List<GFieldItem> gFieldChildren = new List<GFieldItem>();

	public bool useWorldPos = true;

	#endregion

	#region Private Properties

	GFieldItem _prevItem;

	bool _isPot;

	bool _isOverPotStand;

	List<GFieldCell> _disallowedRefCell;

	List<GFieldCell> _allowedRefCell;

	/// <summary>
	/// Flat indexes into the template grid, one row per templateWidth cells, which the gizmo draws
	/// as blocked; this class only reads them.
	/// </summary>
	List<int> _disallowedCells;

	List<int> _allowedCells;

	/// <summary>
	/// Last position the item was registered at, with z copied from y in Start, ComponentStageInit
	/// and the edit-mode Update. NormalizePosition unsets the item from this position before
	/// setting it again.
	/// </summary>
	Vector3 _previousPosition;

	#endregion

	#region Runtime Properties

	[HideInInspector]
	public bool underLockedArea = false;

	[HideInInspector]
	public bool outOfGField = false;

	public GFieldPositonController gFieldPositionController;

	public PotStand stand;

	#endregion

	#region Serialized Properties

	[SerializeField]
	[HideInInspector]
	private int _templateWidth = 1;

	[SerializeField]
	[HideInInspector]
	private int _templateHeight = 1;

	/// <summary>
	/// A dublicate of _sharedData.rotate with a contex change
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private bool _rotate = false;

	// Auto-generation for _templates
	[HideInInspector]
	[SerializeField]
	bool[] _templateMask;

	/// <summary>
	/// Позиция нижней левой точки относительно GFieldItem
	/// </summary>
	[SerializeField]
	[HideInInspector]
	Vector3 _templateBottomLeft = new Vector3(0, 0, 0);

	[SerializeField]
	[HideInInspector]
	bool _hasPadding = true;

	[SerializeField]
	[HideInInspector]
	int[] _template;

	[SerializeField]
	[HideInInspector]
	GameCellType[] _templateCell;

	[SerializeField]
	[HideInInspector]
	int[] _paddingCellIndexes;

	/// <summary>
	/// Not serialized, so after loading it is rebuilt only through the padding getters or
	/// _UpdatePaddings.
	/// </summary>
	Vector2[] _paddingCell;

	/// <summary>
	/// Flat indexes into the whole field grid (field.rows × field.columns), unlike
	/// _disallowedCells; the field starts as an empty list, so it is never null here.
	/// </summary>
	List<int> _disallowedPaddingIndexes = new List<int>();

	#endregion

	#region Unity Callbacks

	protected override void _Awake() {
		base._Awake();
		_previousPosition = cachedTransform.position;

		if (_itemType == GameCellType.Pot)
			_isPot = true;
	}

	protected override void _Start() {

		base._Start();

		if (!Application.isPlaying) {
			// In edit mode InitGFieldSystem runs before gFieldController is read, as it also does
			// in OnDrawGizmos, _Update and NormalizePosition.
			GFieldService.instance.InitGFieldSystem();
		}

		if (GFieldService.instance.gFieldController == null) {
			return;
		}

		GFieldService.instance.gFieldController.onRawGFieldSizesChanged += OnRawGFieldSizesChanged;
		GFieldService.instance.gFieldController.onNormalizePosition += OnNormalizePosition;

		Vector3 pos = cachedTransform.position;
		// Clearing both padding caches makes them rebuild for the current size, either in
		// _UpdatePaddings or lazily in the paddingCellIndexes getter.
		_paddingCell = null;
		_paddingCellIndexes = null;

		// z mirrors y so that this stored position compares equal with the one _Update builds the
		// same way; otherwise edit mode would see a move on the first frame.
		pos.z = pos.y;
		_previousPosition = pos;

		// Passing onStart as true keeps a serialized mask that already has templateHeight ×
		// templateWidth cells.
		_UpdateTemplates(templateHeight, templateWidth, true);
		// A false result from SetGFieldItem marks the item as lying outside the field.
		outOfGField = !(GFieldService.instance.gFieldController.SetGFieldItem(this));
		if (sharedData != null) {
			sharedData.gFieldItem = this;
		}
	}

	void OnDrawGizmos() {

		int width = templateWidth;
		int height = templateHeight;

		if (!Application.isPlaying) {
			GFieldService.instance.InitGFieldSystem();
		}

		GFieldController gfc = GFieldService.instance.gFieldController;
		if (gfc == null || !gfc.drawGizmosArea)
			return;

		GField field = gfc.gField;

		// The wire box covers the whole template footprint, width × height cells, starting at the
		// bottom-left offset.
		Vector3 size = new Vector3(field.cellWidth * width, field.cellHeight * height, 0);
		Vector3 c = size / 2f + _templateBottomLeft + cachedTransform.position;

		Gizmos.color = new Color(0, 0, 0, .6f);
		Gizmos.DrawWireCube(c, size);

		Gizmos.color = new Color(255, 0, 0, 0.2f);
		Vector3 cell = new Vector3(field.cellWidth, field.cellHeight, 0);

		int row = -1, col = -1;
		// The field row and column of the template's bottom-left point anchor the disallowed-cell
		// squares; if that point is not on the field, nothing more is drawn.
		if (!gfc.WorldPositionToFieldPosition(_templateBottomLeft + cachedTransform.position, out row, out col))
			return;

		if (_disallowedCells != null && _disallowedCells.Count > 0) {
			foreach (int di in _disallowedCells) {
				int i = -1, j = -1;
				// Disallowed cell indexes belong to the template grid, so they are split using the
				// template height and width and then shifted by the anchor row and column.
				if (GFieldController.SIndexToCoordinates(di, height, width, out i, out j)) {
					Vector3 bl = new Vector3(field.cellWidth * (col + j), field.cellHeight * (row + i), 0);
					bl = gfc._DenormalizePosition_Unsafe(bl);
					Gizmos.DrawCube(cell / 2f + bl, cell);
				}
			}
		}

		if (hasPadding && _disallowedPaddingIndexes.Count > 0) {
			Gizmos.color = new Color(0, 255, 0, 0.2f);
			foreach (int di in _disallowedPaddingIndexes) {
				int i = -1, j = -1;
				// Padding indexes belong to the full field grid, so they are split using the
				// field's rows and columns and need no anchor offset.
				if (GFieldController.SIndexToCoordinates(di, field.rows, field.columns, out i, out j)) {
					Vector3 bl = new Vector3(field.cellWidth * j, field.cellHeight * i, 0);
					bl = gfc._DenormalizePosition_Unsafe(bl);
					Gizmos.DrawCube(cell / 2f + bl, cell);
				}
			}
		}
	}

	protected override void _Update() {
		base._Update();

		if (!Application.isPlaying) {
			// Edit mode only: both positions are compared with z set to y, matching _Start, so
			// only x or y changes lead to MoveItem.
			Vector3 pos = cachedTransform.position;
			pos.z = pos.y;
			_previousPosition.z = _previousPosition.y;

			if (!pos.Equals(_previousPosition)) {
				if (useWorldPos) {
					GFieldService.instance.InitGFieldSystem();
					if (GFieldService.instance.gFieldController == null) {
						return;
					}
					// MoveItem receives both the old and the new position, and a false result
					// marks the item as out of the field. _previousPosition below is updated even
					// when useWorldPos skips this call.
					outOfGField = !(GFieldService.instance.gFieldController.MoveItem(_previousPosition, pos, this));
				}
				_previousPosition = pos;
			}
		}

		// Runs in both play mode and edit mode whenever a renderer exists.
		if (GFieldService.instance.gFieldRenderer != null && useWorldPos) {
			GFieldService.instance.gFieldRenderer.GL_GFieldItemOverlapsVertex(this);
		}
	}

	protected override void _OnDestroy() {
		GFieldController gFieldController = GFieldService.instance.gFieldController;
		if (gFieldController != null) {
			gFieldController.onRawGFieldSizesChanged -= OnRawGFieldSizesChanged;
			gFieldController.onNormalizePosition -= OnNormalizePosition;
			// Handlers are detached before the item is unset from the controller at its current
			// transform position.
			outOfGField = !(GFieldService.instance.gFieldController.UnsetGFieldItem(this, cachedTransform.position));
		}
		base._OnDestroy();
	}

	public override void HandlersStageInit() {
		base.HandlersStageInit();

		if (!Application.isPlaying) {
			GFieldService.instance.InitGFieldSystem();
		}

		if (GFieldService.instance.gFieldController == null) {
			return;
		}

		GFieldService.instance.gFieldController.onRawGFieldSizesChanged += OnRawGFieldSizesChanged;
		GFieldService.instance.gFieldController.onNormalizePosition += OnNormalizePosition;
	}

	/// <summary>
	/// Repeats the _Start setup. The templates are built even when no controller exists, but in
	/// that case the item is not registered.
	/// </summary>
	public override void ComponentStageInit() {
		base.ComponentStageInit();

		if (_itemType == GameCellType.Pot)
			_isPot = true;

		Vector3 pos = cachedTransform.position;
		_paddingCell = null;
		_paddingCellIndexes = null;

		pos.z = pos.y;
		_previousPosition = pos;

		_UpdateTemplates(templateHeight, templateWidth, true);
		if (GFieldService.instance.gFieldController == null) {
			return;
		}
		outOfGField = !(GFieldService.instance.gFieldController.SetGFieldItem(this));
		if (sharedData != null) {
			sharedData.gFieldItem = this;
		}
	}

	#endregion

	#region Logic

	protected override void OnResolveSharedData(SharedData sharedData) {
		// Only the first resolution binds this item; later calls leave the existing shared data
		// alone.
		if (_sharedData == null) {
			base.OnResolveSharedData(sharedData);
			sharedData.gFieldItem = this;
		}
	}

	/// <summary>
	/// True when neither the template cells nor the padding ring touch a disallowed cell; a null
	/// list and an empty list both count as clear.
	/// </summary>
	public bool IsAllowedPosition() {
		return ((disallowedCells == null || disallowedCells.Count == 0) && (disallowedPaddingIndexes == null || disallowedPaddingIndexes.Count == 0));
	}


	/// <summary>
	/// Unsets the item at _previousPosition and sets it again. Children skip the unset because
	/// isChild is true, and they always get updatePosition true, whatever the parent was given. A
	/// disabled component or an inactive object is left as it is.
	/// </summary>
	public void NormalizePosition(bool updatePosition = true, bool isChild = false) {

		if (!enabled)
			return;

		if (!gameObject.active)
			return;

		if (!Application.isPlaying) {
			GFieldService.instance.InitGFieldSystem();
		}

		if (GFieldService.instance.gFieldController == null) {
			return;
		}

		if (!isChild) {
			GFieldService.instance.gFieldController.UnsetGFieldItem(this, _previousPosition, updatePosition);
		}

		GFieldService.instance.gFieldController.SetGFieldItem(this, updatePosition);

		if (sharedData != null) {
			sharedData.underLockedArea = underLockedArea;
		}

		foreach (GFieldItem child in gFieldChildren) {
			child.NormalizePosition(true, true);
		}
	}

	/// <summary>
	/// Moves the transform and stores the same value as _previousPosition, keeping z as given
	/// instead of copying it from y.
	/// </summary>
	public void UpdatePosition(Vector3 position) {
		cachedTransform.position = position;
		_previousPosition = position;

		if (sharedData != null) {
			sharedData.underLockedArea = underLockedArea;
		}
	}

	/// <summary>
	/// На случай, если этот объект будет уничтожен
	/// </summary>
	public void DublicateTo(GFieldItem target) {
		// Sizes are copied before the mask loop, so target's mask has this item's dimensions.
		// Setting a new width or height on target rebuilds its mask as all true, and each mask
		// write through the indexer then rebuilds target's _template.
		if (target == null)
			return;

		target.allowedGameModes = (new List<GameModes>(allowedGameModes)).ToArray();
		target._allowedOverlapped = new List<GameCellType>(_allowedOverlapped);
		target._disallowedOverlapped = new List<GameCellType>(_disallowedOverlapped);
		target._templateCell = (new List<GameCellType>(_templateCell)).ToArray();
		target.templateBottomLeft = _templateBottomLeft;
		target.hasPadding = _hasPadding;
		target.templateWidth = _templateWidth;
		target.templateHeight = _templateHeight;
		target.outOfGField = outOfGField;
		target.underLockedArea = underLockedArea;
		target.turnedOn = turnedOn;

		// Дублируем маску
		for (int i = 0; i < _templateHeight; ++i) {
			for (int j = 0; j < _templateWidth; ++j) {
				target[i, j] = this[i, j];
			}
		}
	}

	#endregion

	#region Custom Inspector Logic

	public bool isPot {
		get { return _isPot; }
	}

	public bool isOverPotStand {
		get { return _isOverPotStand; }
		set { _isOverPotStand = value; }
	}

	public List<GFieldCell> disallowedRefCells {
		get { return _disallowedRefCell; }
		set { _disallowedRefCell = value; }
	}

	public List<GFieldCell> allowedRefCells {
		get { return _allowedRefCell; }
		set { _allowedRefCell = value; }
	}

	public Vector3 previousPosition {
		get { return _previousPosition; }
		set { _previousPosition = value; }
	}

	public GFieldItem prevItem {
		get { return _prevItem; }
		set { _prevItem = value; }
	}

	public List<int> disallowedCells {
		get { return _disallowedCells; }
		set { _disallowedCells = value; }
	}

	public List<int> allowedCells {
		get { return _allowedCells; }
		set { _allowedCells = value; }
	}

	/// <summary>
	/// Built lazily: with padding off the ring is generated right here, and with padding on it
	/// comes from _UpdatePaddings. Both paths also fill _paddingCell.
	/// </summary>
	public int[] paddingCellIndexes {
		get {
			if (_paddingCellIndexes == null) {
				if (!_hasPadding) {
					_paddingCellIndexes = _GeneratePaddingIndexes(_templateHeight, _templateWidth, out _paddingCell).ToArray();
				} else {
					_UpdatePaddings();
				}
			}

			return _paddingCellIndexes;
		}
	}

	/// <summary>
	/// Reading paddingCellIndexes fills _paddingCell as a side effect of generating the ring.
	/// </summary>
	public Vector2[] paddingCell {
		get {
			if (_paddingCell == null) {
				_paddingCellIndexes = paddingCellIndexes;
			}
			return _paddingCell;
		}
	}

	public List<int> disallowedPaddingIndexes {
		get { return _disallowedPaddingIndexes; }
	}

	public int[] template {
		get { return _template; }
	}

	public GameCellType[] templateCell {
		get { return _templateCell; }
	}

	public int templateWidth {
		get {
			// templateWidth, templateHeight нельзя использовать без _templateMask
			if (_templateMask == null || _templateMask.Length == 0) {
				_UpdateTemplates(_templateHeight, _templateWidth, false);
			}

			return _templateWidth;
		}

		set {
			// The mask is rebuilt with the new width after _templateWidth is assigned. That
			// rebuild resets every mask cell to true.
			if (_templateMask == null || _templateWidth != value) {
				_templateWidth = value;
				_UpdateTemplates(_templateHeight, value, false);
			}
			_templateWidth = value;
		}
	}

	public int templateHeight {
		get {
			if (_templateMask == null || _templateMask.Length == 0) {
				_UpdateTemplates(_templateHeight, _templateWidth, false);
			}
			return _templateHeight;
		}

		set {
			// Works like the templateWidth setter: a changed height rebuilds the mask as all true.
			if (_templateMask == null || _templateHeight != value) {
				_templateHeight = value;
				_UpdateTemplates(value, _templateWidth, false);
			}
			_templateHeight = value;
		}
	}

	public bool rotate {
		get {
			return _rotate;
		}
		set {
			// Only a change runs _Rotate, which swaps the dimensions; assigning the current value
			// just stores it.
			if (_rotate != value) {
				_Rotate(value);
			}
			_rotate = value;
		}
	}

	/// <summary>
	/// Row-major mask access, where hi is the row and wi the column, at index width × hi + wi; with
	/// width 3, [1, 2] is index 5. A set rebuilds _template and also refills every _templateCell
	/// entry with _itemType.
	/// </summary>
	public bool this[int hi, int wi] {
		get {
			if (wi >= _templateWidth || wi < 0 || hi >= _templateHeight || hi < 0) {
				throw new IndexOutOfRangeException("[" + hi + "][" + wi + "] GET:out of range [" + (_templateHeight - 1) + "][" + (_templateWidth - 1) + "]");
			}
			return _templateMask[(_templateWidth * hi) + wi];
		}
		set {
			if (wi >= _templateWidth || wi < 0 || hi >= _templateHeight || hi < 0) {
				throw new IndexOutOfRangeException("[" + hi + "][" + wi + "] SET:out of range [" + (_templateHeight - 1) + "][" + (_templateWidth - 1) + "]");
			}
			_templateMask[(_templateWidth * hi) + wi] = value;
			_UpdateTemplate();
		}
	}

	/// <summary>
	/// Uses the same row-major indexing over _templateCell, and the extra bool only selects this
	/// overload. A get rebuilds from the mask when _templateCell is empty; a set writes with no
	/// rebuild.
	/// </summary>
	public GameCellType this[int hi, int wi, bool cell] {
		get {
			if (wi >= _templateWidth || wi < 0 || hi >= _templateHeight || hi < 0) {
				throw new IndexOutOfRangeException("[" + hi + "][" + wi + "] GET:out of range [" + (_templateHeight - 1) + "][" + (_templateWidth - 1) + "]");
			}

			if (_templateCell.Length == 0) {
				_UpdateTemplate();
			}

			return _templateCell[(_templateWidth * hi) + wi];
		}

		set {
			if (wi >= _templateWidth || wi < 0 || hi >= _templateHeight || hi < 0) {
				throw new IndexOutOfRangeException("[" + hi + "][" + wi + "] SET:out of range [" + (_templateHeight - 1) + "][" + (_templateWidth - 1) + "]");
			}

			_templateCell[(_templateWidth * hi) + wi] = value;
		}
	}

	public Vector3 templateBottomLeft {
		get { return _templateBottomLeft; }
		set { _templateBottomLeft = value; }
	}

	public bool hasPadding {
		get { return _hasPadding; }
		set { _hasPadding = value; }
	}

	// Вызываем перерасчет при изменении размеров

	void _Rotate(bool r) {

		// The item is unset at its current transform position before its dimensions change;
		// OnNormalizePosition at the end sets it again.
		outOfGField = !(GFieldService.instance.gFieldController.UnsetGFieldItem(this, cachedTransform.position));

		// save prev
		int tW = _templateHeight;
		// Cell types are saved here because _UpdateTemplates below refills _templateCell with
		// _itemType.
		GameCellType[] prvCells = new GameCellType[templateCell.Length];
		for (int i = 0; i < _templateCell.Length; ++i) {
			prvCells[i] = templateCell[i];
		}
		
		_templateHeight = _templateWidth;
		_templateWidth = tW;
		// shift position after rotation
		float fTmp = templateBottomLeft.x;
		_templateBottomLeft.x = _templateBottomLeft.y;
		_templateBottomLeft.y = fTmp;

		// generate templates
		_UpdateTemplates(_templateHeight, _templateWidth, false);

		for (int i = 0; i < _templateHeight; ++i) {
			for (int j = 0; j < _templateWidth; ++j) {
				// Old cell (row j, column i) moves to new (row i, column newWidth − 1 − j), a
				// quarter turn; _templateHeight here is the new height, which equals the old
				// width. Example: a 2 × 3 template becomes 3 × 2, and old (0, 0) lands at new (0,
				// 1).
				templateCell[templateWidth - j - 1 + i * templateWidth] = prvCells[i + j * _templateHeight];
			}
		}

		_templateBottomLeft.x += 10f;
		_templateBottomLeft.y -= 10f;

		OnNormalizePosition();
	}

	/// <summary>
	/// With onStart, an existing mask of the right size is kept, so serialized mask edits survive
	/// loading. Otherwise the mask is reset to all true and both derived arrays are rebuilt. The
	/// paddings are refreshed in either case.
	/// </summary>
	void _UpdateTemplates(int h, int w, bool onStart) {

		if (onStart) {
			if (_templateMask == null || _templateMask.Length != h * w) {
				_UpdateTemplateMask(h, w);
				_UpdateTemplate();
			}
		} else {
			// update mask at any case
			_UpdateTemplateMask(h, w);
			_UpdateTemplate();
		}

		_UpdatePaddings();
	}

	void _UpdateTemplateMask(int h, int w) {
		_templateMask = new bool[w * h];
		for (int i = 0, length = w * h; i < length; ++i) {
			_templateMask[i] = true;
		}
	}

	/// <summary>
	/// _template holds the flat indexes of the filled mask cells, so it shrinks when mask cells are
	/// cleared. _templateCell holds one _itemType per mask cell, the full h * w grid, whatever the mask.
	/// </summary>
	void _UpdateTemplate() {
		List<int> _newTemplate = new List<int>(_templateMask.Length);
		List<GameCellType> _newTempCell = new List<GameCellType>(_templateMask.Length);
		for (int i = 0; i < _templateMask.Length; ++i) {
			if (_templateMask[i]) {
				_newTemplate.Add(i);
			}
			_newTempCell.Add(_itemType);
		}
		_template = _newTemplate.ToArray();
		_templateCell = _newTempCell.ToArray();
	}

    void _UpdatePaddings() {
		// With padding off both caches stay as they are; the paddingCellIndexes getter then
		// generates the ring on its own.
		if (!_hasPadding)
			return;

		List<int> ps = _GeneratePaddingIndexes(_templateHeight, _templateWidth, out _paddingCell);

		_paddingCellIndexes = ps.ToArray();
    }

    /// <summary>
    /// Walks the border of a (th + 2) × (tw + 2) grid clockwise: top row left to right, right
    /// column downward, bottom row right to left, then left column upward. Each corner appears
    /// once, so the count is 2·th + 2·tw + 4. Indexes are row × w + column in the enlarged grid,
    /// and coordinates are (column − 1, row − 1) relative to the template's bottom-left cell.
    /// Example: th = tw = 1 gives indexes 6, 7, 8, 5, 2, 1, 0, 3.
    /// </summary>
    List<int> _GeneratePaddingIndexes(int th, int tw, out Vector2[] paddingCoordinates) {
        List<int> paddings = new List<int>(th * 2 + tw *2 + 4);
        List<Vector2> cell = new List<Vector2>(th * 2 + tw * 2 + 4);

        int h = th + 2;
        int w = tw + 2;

        int left = 0;
        int bottom = 0;
        int right = left + w - 1;
        int top = bottom + h - 1;

        int lif = left;
        int bof = top;

        // первая строка
        for (int i = lif; i <= right; ++i) {
            paddings.Add(bof * w + i);
            cell.Add(new Vector2(i - 1, bof - 1));
        }

        int rif = right;
        for (int i = top - 1; i >= bottom; --i) {
            paddings.Add(i * w + rif);
            cell.Add(new Vector2(rif - 1, i - 1));
        }

        int boi = right - 1;
        int tof = bottom;
        for (int i = boi; i >= left; --i) {
            paddings.Add(tof * w + i);
            cell.Add(new Vector2(i - 1, tof - 1));
        }

        int lei = left;
        for (int i = bottom + 1; i <= top - 1; ++i) {
            paddings.Add(i * w + lei);
            cell.Add(new Vector2(lei - 1, i - 1));
        }

        paddingCoordinates = cell.ToArray();
        return paddings;
    }

	#endregion

	#region Callback Handlers

	/// <summary>
	/// Handler for onRawGFieldSizesChanged: registers the item again with SetGFieldItem, without
	/// unsetting it first.
	/// </summary>
	void OnRawGFieldSizesChanged()
    {
		// set validated indexes map
		if (GFieldService.instance.gFieldController == null)
			return;
		
		GFieldService.instance.gFieldController.SetGFieldItem(this);
    }

	/// <summary>
	/// Handler for onNormalizePosition; _Rotate also calls it at its end.
	/// </summary>
	void OnNormalizePosition() {
		NormalizePosition(true);
	}

	#endregion
}

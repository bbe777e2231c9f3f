/*
 * Holds a grid of rows × columns cells, each storing a cell type and the GFieldItem occupying it,
 * in a flat array laid out row by row. Only the sizes and the reset type are serialized;
 * UpdateGField rebuilds the array, filling it with the reset type. The rows and columns getters
 * and ToString rebuild it lazily when it is missing or empty. One indexer reads or writes just a
 * cell's type, and the other reads or writes the whole cell; both address the cell at columns *
 * row + column.
 */
using System.Text;
using UnityEngine;
using System;

public class RawGField : BaseBehaviour
{
    public enum GameCellType
    {
        /// <summary>
        /// ToString prints these numeric values, so changing a value changes that text output.
        /// </summary>
        Roof				=0,
        Wall				=1,
        Player				=2,
        Pot					=3,
        Factory				=4,
        SellTube			=5,
        HaulmBox			=6,
        Seed				=7,
        Hoe					=8,
        Can					=9,
        Pump				=10,
        Lamp				= 11,
        LadderArea			= 12,
        Ladder				= 13,
        LockedArea			= 14,
        Any					= 15,
        Basket              = 16, 
        NeighborQuestsArea  = 17,
        Decoration          = 18,
        Lift                = 19,
        LiftArea            = 20,
        ToolArea            = 21,
        Soil                = 22,
        Crow                = 23,
        Cat                 = 24,
        PotStand            = 25,
        PotPositionOnStand  = 26,
        PotTree             = 27,
        Fan                 = 28,
        PrizeCarpet         = 29,
        SoilStore			= 30,
		OnlyWalking			= 31,
    }
    [Serializable]
    public class GFieldCell
    {
        public GameCellType cellType;
        public GFieldItem gFieldItem;

        public GFieldCell(GameCellType type, GFieldItem item) 
        {
            cellType = type;
            gFieldItem = item;
        }
    }      

    /// <summary>
    /// Reading this rebuilds an empty grid, but setting it does not resize the grid; callers must
    /// run UpdateGField afterwards, as RawGFieldController.UpdateRawGFieldSizes does.
    /// </summary>
    public int columns
    {
        get { 
            if (_cells == null || _cells.Length == 0) {
                UpdateGField();
            }
            return _columns; 
        }
        set { _columns = value; }
    }

    public int rows
    {
        get
        {
            if (_cells == null || _cells.Length == 0) {
                UpdateGField();
            }
            return _rows;
        }
        set
        {
            _rows = value;
        }
    }

    public GameCellType this[int ri, int ci] 
    {
        get { 
            // The bounds check uses the backing fields, so it never triggers a lazy rebuild. For
            // example, with 4 columns, row 2 and column 1 map to flat index 9. With no array, the
            // getter returns Roof.
            if (ci >= _columns || ci < 0 || ri >= _rows || ri < 0) {
                throw new IndexOutOfRangeException("[" + ri + "][" + ci + "] GET:out of range [" + (_rows-1) + "][" + (_columns-1) + "]");
            }
            if (_cells != null) {
                return _cells[_columns*ri + ci].cellType;
            }
            return GameCellType.Roof; 
        }
        set { 
            if (ci >= _columns || ci < 0 || ri >= _rows || ri < 0) {
                throw new IndexOutOfRangeException("[" + ri + "][" + ci + "] SET:out of range [" + (_rows-1) + "][" + (_columns-1) + "]");
            }
            _cells[_columns*ri + ci].cellType = value; 
        }
    } 

    /// <summary>
    /// The isCell argument only selects this overload; its value is never read.
    /// </summary>
    public GFieldCell this[int ri, int ci, bool isCell] 
    {
        get { 
            if (ci >= _columns || ci < 0 || ri >= _rows || ri < 0) {
                throw new IndexOutOfRangeException("[" + ri + "][" + ci + "] GET:out of range [" + (_rows-1) + "][" + (_columns-1) + "]");
            }
            if (_cells != null) {
                return _cells[_columns*ri + ci];
            }
            return null; 
        }
        set { 
            if (ci >= _columns || ci < 0 || ri >= _rows || ri < 0) {
                throw new IndexOutOfRangeException("[" + ri + "][" + ci + "] SET:out of range [" + (_rows-1) + "][" + (_columns-1) + "]");
            }
            _cells[_columns*ri + ci] = value; 
        }
    }

    [SerializeField, HideInInspector]
    private int _rows;
    [SerializeField, HideInInspector]
    private int _columns;
    [HideInInspector, SerializeField]
    private GameCellType _resetCellType;
    /// <summary>
    /// Not serialized, so after deserialization this stays empty until something triggers
    /// UpdateGField.
    /// </summary>
    private GFieldCell[] _cells;

    public GameCellType resetCellType {
        get { return _resetCellType; }
        set { _resetCellType = value; }
    }

    /// <summary>
    /// Sets the type of every existing cell and removes its item; it needs the array to be built
    /// already.
    /// </summary>
    public void Reset(GameCellType type) {

        for(int i = 0;i < _cells.Length;i ++) {
            _cells[i].gFieldItem = null;
            _cells[i].cellType = type;
        }
        
    }

    public override string ToString()
    {
        if (_cells == null || _cells.Length == 0) {
            UpdateGField();
        }

        StringBuilder sb = new StringBuilder();
        // Rows are printed from the highest index down, so row 0 ends up on the last line, with
        // space-separated integers and no trailing newline.
        for (int i = _rows - 1; i >= 0; i--) {
            for (int j = 0; j < _columns; j++) {
                sb.Append(Convert.ToInt32(_cells[i*_columns + j].cellType).ToString());
                if (j != _columns - 1) {
                    sb.Append(" ");
                }
            }
            if (i != 0) {
            	sb.Append("\n");
            }
        }
        return sb.ToString();
    }

    public void UpdateGField() {
        // Rebuilding replaces every cell, so all occupying items and cell types are lost.
        _cells = new GFieldCell[_rows * _columns];
        for (int i = 0, l = _rows*_columns; i < l; i++) {
            _cells[i] = new GFieldCell(_resetCellType, null);
        }
    }

    protected override void _Start ()
    {
        base._Start ();
    }
}

/*
 * Holds the configuration and progress of the food chains that ChainState tracks. Each element
 * asks for a food type a number of times, with a limit on the applying number, and keeps its own
 * counter and completed flag. A chain groups elements, is either a Sequence or a Tuple, and counts
 * its completed elements. Both classes write their progress through ISerializable, and Reset
 * returns every value to its starting point.
 */
using System.Runtime.Serialization;
using Service;

public enum ChainType {
    Sequence,
    Tuple
}

[System.Serializable]
public class ElementDescriptor : ISerializable {

    /// <summary>
    /// These keys are shared by the constructor and GetObjectData; they must match for a saved
    /// element to load.
    /// </summary>
    private const string INT32_COUNTER     = "_counter";
    private const string BOOL_COMPLETED   = "_completed";

	/// <summary>
	/// An element completes once its counter reaches this value.
	/// </summary>
	public int neededNumber = 1;
	/// <summary>
	/// ChainState refuses an applying number above this value.
	/// </summary>
	public int maxByTime = 1;

	public FruitTypes foodType;

    /// <summary>
    /// Only the counter and the completed flag are read, so neededNumber, maxByTime and foodType
    /// keep their defaults, for example neededNumber and maxByTime of 1.
    /// </summary>
    protected ElementDescriptor(SerializationInfo info, StreamingContext context) {
        if (info == null)
            throw new System.ArgumentNullException("info");

        _counter            = info.GetInt32(INT32_COUNTER);
        _completed          = info.GetBoolean(BOOL_COMPLETED);
    }

    private int _counter;
    public bool completed { get { return _completed; } set { _completed = value; } }
    private bool _completed;

    public int counter { get { return _counter; } set { _counter = value; } }

	public void Reset(){
		_counter = 0;
        _completed = false;
	}

    public void GetObjectData(SerializationInfo info, StreamingContext context)	{
        info.AddValue(INT32_COUNTER, _counter);
        info.AddValue(BOOL_COMPLETED, _completed);
    }
}

[System.Serializable]
public class ChainDescriptor : ISerializable {
    private const string BOOL_COMPLETED      = "_completed";
    private const string INT32_COMPLETED_INDEX   = "_completedIndex";
    private const string INT32_COMPLETED_COUNTER        = "_completedCounter";
    private const string ARRAY_CHAIN_ELEMENTS    = "_chainElements";
    private const string ENUM_CHAIN_TYPE         = "_chainType";

	public ElementDescriptor[] chainElements;
	public ChainType chainType;

    public bool completed { get { return _completed; } set { _completed = value; } }
	private bool _completed;
	
    public int completedIndex { get { return _completedIndex; } set { _completedIndex = value; } }
	/// <summary>
	/// -1 means no element is done yet; Tuple chains read the element at completedIndex + 1 next,
	/// so a fresh chain starts at element 0.
	/// </summary>
	private int _completedIndex = -1;

    public int completedCounter { get { return _completedCounter; } set { _completedCounter = value; } }
	private int _completedCounter = 0;

	public ChainDescriptor() {
	}

	/// <summary>
	/// Deserialization constructor.
	/// </summary>
	protected ChainDescriptor(SerializationInfo info, StreamingContext context) {
		chainElements = (ElementDescriptor[])info.GetValue(ARRAY_CHAIN_ELEMENTS, typeof(ElementDescriptor[]));
		chainType = (ChainType)info.GetValue(ENUM_CHAIN_TYPE, typeof(ChainType));
		_completed = info.GetBoolean(BOOL_COMPLETED);
		_completedIndex = info.GetInt32(INT32_COMPLETED_INDEX);
		_completedCounter = info.GetInt32(INT32_COMPLETED_COUNTER);
	}

	/// <summary>
	/// Writes the elements, the chain type, the completed flag, the index and the counter.
	/// </summary>
	public void GetObjectData(SerializationInfo info, StreamingContext context)	{
		info.AddValue(ARRAY_CHAIN_ELEMENTS, chainElements, typeof(ElementDescriptor[]));
		info.AddValue(ENUM_CHAIN_TYPE, chainType, typeof(ChainType));
		info.AddValue(BOOL_COMPLETED, _completed);
		info.AddValue(INT32_COMPLETED_INDEX, _completedIndex);
		info.AddValue(INT32_COMPLETED_COUNTER, _completedCounter);
	}

	public void Reset(){
		_completed = false;
		_completedIndex = -1;
		_completedCounter = 0;
		
		// Expects chainElements to be set; each element's counter and flag are cleared too.
		foreach (ElementDescriptor element in chainElements) {
			element.Reset();
		}
	}
}

using System.Collections.Generic;

public class ShopRandomLots : BaseBehaviour, IServiceStageInit
{
	public List<Service.FruitTypes> _rndFruitTypes;

	private List<Lot> _cachedRndLots;
	
	/// <summary>
	/// Gets the rnd fruit types.
	/// </summary>
	/// <value>The rnd fruit types.</value>
	private List<Service.FruitTypes> rndFruitTypes
	{
		get
		{
			if (_rndFruitTypes == null)
			{
				_rndFruitTypes = new List<Service.FruitTypes>();
			}
			return _rndFruitTypes;
		}
	}
	
	/// <summary>
	/// Gets the rnd lots.
	/// </summary>
	/// <value>The rnd lots.</value>
	public List<Lot> rndLots
	{
		get 
		{			
			if (_cachedRndLots == null)
			{			
				// The list is built once from the inspector types; later edits to _rndFruitTypes
				// are not reflected until _cachedRndLots is cleared.
				_cachedRndLots = _InitCache(rndFruitTypes);			
			}
			return _cachedRndLots; 
		}
	}
	
	protected override void _Awake()
	{
		base._Awake();
		Service.ShopService.instance.shopRandomLots = this;
	}
	
	/// <summary>
	/// Инициализация загружаемых объектов. Активируется при первом обращении к объекту. При последующих - возвращает существующий. Для обновления необходимо сначала обнулить кеш.
	/// </summary>
	private List<Lot> _InitCache(List<Service.FruitTypes> cachingData)
	{
		// Each fruit type becomes a bare Seeds lot with default count and flags.
		List<Lot> tmpCache = new List<Lot>(cachingData.Count);
		foreach (Service.FruitTypes fType in cachingData)
		{
			Lot tmpLot = new Lot();
			tmpLot.objectType = ShelfTypes.Seeds;
			tmpLot.fruitType = fType;
			tmpCache.Add(tmpLot);
		}		
		return tmpCache;
	}

	public void ServiceStageInit()
	{
		Service.ShopService.instance.shopRandomLots = this;
	}

	public override void ComponentStageInit()
	{
		base.ComponentStageInit();

	}
}

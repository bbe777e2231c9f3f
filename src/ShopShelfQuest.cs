/*
 * Listens to shelf changes in the shop GUI and counts either opening the target shelf (data.uiOpen
 * true) or leaving it (false). Before start it activates the target tab and may count one in
 * advance.
 */
using Service;
using UnityEngine;

public class ShopShelfQuest : BaseQuest
{
	//-------------------------------------------------------------------------
	public ShopShelfQuest( int uid, QuestDescriptorData data, QuestCustomerTypes customerType ) : base( uid, data, customerType )
	{
	}
	//-------------------------------------------------------------------------
	protected override void _CustomHandlers( GameProgressEventDispatcher eventDispatcher, bool addHandlers )
	{
		if( addHandlers )
		{
			GuiService.instance.guiManager.guiShopManager.onChangeShopShelf += OnChangeShopShelf;
		}
		else
		{
			GuiService.instance.guiManager.guiShopManager.onChangeShopShelf -= OnChangeShopShelf;
		}
	}

	private void OnChangeShopShelf( ShopShelf oldShopShelf, ShopShelf newShopShelf )
	{
		if( !this._CheckStrickFlow() ) return;

		if( data.uiOpen )
		{
			// For example, moving from another shelf to the target counts when uiOpen is true, and
			// moving from the target to another shelf counts when it is false.
			if( newShopShelf != null && newShopShelf.shelfType == data.shopShelf )
			{
				this.timesToCompleteCounter++;

				OnGameEvent( null );
			}
		}
		else
		{
			if( oldShopShelf != null && oldShopShelf.shelfType == data.shopShelf )
			{
				this.timesToCompleteCounter++;

				OnGameEvent( null );
			}
		}
	}

	//-------------------------------------------------------------------------
	public override void _CustomPrepareToStart()
	{
		if( !this._CheckStrickFlow() ) return;

		GuiService.instance.guiManager.guiShopManager.tabController.SetActiveTab( data.shopShelf, true );

		ShopShelf shopShelf = GuiService.instance.guiManager.guiShopManager.activeShopShelf;
		if( shopShelf == null ) return;

		// Once the target tab is active, a matching active shelf already satisfies an open quest.
		if( data.uiOpen && shopShelf.shelfType == data.shopShelf )
		{
			this.timesToCompleteCounter++;
		}
		else if( !data.uiOpen && shopShelf.shelfType != data.shopShelf )
		{
			this.timesToCompleteCounter++;
		}

		base._CustomPrepareToStart();
	}
}

/*
 * A shop tab that shows or hides its panel, checkbox and shelf, and asks its tab controller to
 * make it active when clicked. Setup runs one of two ways: when the context service is in dev
 * mode, Awake and Start do it; otherwise they return at once and InitContext registers the tab for
 * three stage callbacks. Both paths collect tutorial controllers, fill in a missing mouse
 * dispatcher, subscribe the click handler, record the scroll area's scale and may activate the
 * tab.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopTab : MonoBehaviour, ILinkStageInit, IHandlersStageInit, IComponentStageInit
{

		public ShopTabController tabController;
		public UIPanel uiPanel;
		public Transform scrollArea;
		public UICheckbox checkbox;
		public ShopShelf shopShelf;
		public Collider scrollCollider;
		public bool activateOnStart;
		public MouseDispatcher inputDispatcher;
		public ScrollController scrollController;
		private List<TutorialController> _tutorialControllers;
		/// <summary>
		/// Stays -1 until tabIndex is set, and ClickHandler passes it to SetActiveTab as it stands.
		/// </summary>
		private int _index = -1;
		private Vector3 _baseScale;

		public ShopTab ()
		{
		}

		public List<TutorialController> tutorialControllers
		{
				get {
						return _tutorialControllers;
				}
		}

		public int tabIndex {
				get {
						return _index;
				}
				set {
						_index = value;
				}
		}

		public void Show ()
		{	
				uiPanel.enabled = true;
				checkbox.isChecked = true;
				// Scrolling is pointed at this tab's shelf before the shelf is activated, its lot
				// colliders enabled and its layout repositioned.
				scrollController.shelf = shopShelf;
				shopShelf.Activate ();
				shopShelf.ActivateLotColliders (true);
				shopShelf.Reposition ();
		}

		public void Hide ()
		{	

				// The shelf stays active; only its lot colliders are turned off.
				uiPanel.enabled = false;
				shopShelf.ActivateLotColliders (false);
				checkbox.isChecked = false;
		}

		private void _AddHandlers ()
		{	

				if (inputDispatcher == null) {
						return;
				}
				inputDispatcher.onClick += ClickHandler;
		}

		private void _RemoveHandlers ()
		{
				if (inputDispatcher == null) {
						return;
				}
				inputDispatcher.onClick -= ClickHandler;
		}

		#region Click Handlers

		private void ClickHandler (int mBtnIndex)
		{
				// Only button 0 switches tabs, but the click sound plays for every button.
				if (mBtnIndex == 0) {
						tabController.SetActiveTab (_index, false);
				}
				Service.GameService.instance.soundManager.PlayClip (SoundTypes.ButtonClicked, false);
		}

		#endregion
		#region MonoBehaviour Methods

		void Awake ()
		{
				if (!Service.ContextService.dev) {
						return;
				}
				_baseScale = scrollArea.localScale;
				if (inputDispatcher == null) {
						inputDispatcher = GetComponent<MouseDispatcher> ();
				}
		}

		void _InitTutorialControllers ()
		{
				// When no TutorialController is found the list stays null, so tutorialControllers
				// can return null.
				if (GetComponents<TutorialController> () != null && GetComponents<TutorialController> ().Length > 0)
						_tutorialControllers = new List<TutorialController> (GetComponents<TutorialController> ());
		}

		void Start ()
		{
				if (!Service.ContextService.dev) {
						return;
				}
				_InitTutorialControllers ();
				if (activateOnStart) {
						tabController.SetActiveTab (this, false);
				}
				_AddHandlers ();
		}

		void OnDestroy ()
		{
				_RemoveHandlers ();
		}
	
	// Init the context for this object by addings the stage inits
		public void InitContext ()
		{
				_InitContext ();
		}
	
		protected void _InitContext ()
		{
				Service.ContextService.instance.AddStage ((ILinkStageInit)this);
				Service.ContextService.instance.AddStage ((IHandlersStageInit)this);
				Service.ContextService.instance.AddStage ((IComponentStageInit)this);
		}

		#endregion

		public void LinkStageInit ()
		{

				_InitTutorialControllers ();
				if (inputDispatcher == null) {
						inputDispatcher = GetComponent<MouseDispatcher> ();
				}

		}

		public void HandlersStageInit ()
		{
				_AddHandlers ();
		}

		public void ComponentStageInit ()
		{
				// The scale is read here because Awake returns early outside dev mode.
				_baseScale = scrollArea.localScale;
				if (activateOnStart)
						tabController.SetActiveTab (this, false);
		}
}

using System;
using System.Collections.Generic;
using UnityEngine;

namespace Service
{
	/// <summary>
	/// Entry to the staged start-up: parts register their stages into the scene's ContextManager.
	/// With dev set (the default) Unity's Awake and Start set the parts up instead.
	/// </summary>
	public sealed class ContextService
	{

		#region Singleton

		public static ContextService instance
		{
			get
			{
				return Nested.__instance;
			}
		}

		private sealed class Nested
		{
			static Nested()
			{
			}

			internal static readonly ContextService __instance = new ContextService();
		}
		#endregion

		/// <summary>
		/// Read by field initializers, so it is a plain static that holds before any Awake.
		/// </summary>
		public static bool dev = true;

		/// <summary>
		/// Set by ContextManager.Awake.
		/// </summary>
		public ContextManager contextManager;

		private ContextService()
		{
		}

		#region AddStage

		/// <summary>
		/// Without a ContextManager (the dev path) nothing is kept.
		/// </summary>
		public void AddStage(IServiceStageInit stage)
		{
			if (contextManager != null)
			{
				_Add(contextManager.services, stage);
			}
		}

		public void AddStage(IRendererStageInit stage)
		{
			if (contextManager != null)
			{
				_Add(contextManager.renderers, stage);
			}
		}

		public void AddStage(IBroadcastStageInit stage)
		{
			if (contextManager != null)
			{
				_Add(contextManager.broadcast, stage);
			}
		}

		public void AddStage(ILinkStageInit stage)
		{
			if (contextManager != null)
			{
				_Add(contextManager.links, stage);
			}
		}

		public void AddStage(IHandlersStageInit stage)
		{
			if (contextManager != null)
			{
				_Add(contextManager.handlers, stage);
			}
		}

		public void AddStage(IComponentStageInit stage)
		{
			if (contextManager != null)
			{
				_Add(contextManager.components, stage);
			}
		}

		/// <summary>
		/// Named with a stage interface, registers that stage only; given the part itself, registers
		/// every stage interface it implements.
		/// </summary>
		public void AddStage<T>(T stage) where T : class
		{
			bool all = !typeof(T).IsInterface;

			if (all || typeof(T) == typeof(IServiceStageInit)) AddStage(stage as IServiceStageInit);
			if (all || typeof(T) == typeof(IRendererStageInit)) AddStage(stage as IRendererStageInit);
			if (all || typeof(T) == typeof(IBroadcastStageInit)) AddStage(stage as IBroadcastStageInit);
			if (all || typeof(T) == typeof(ILinkStageInit)) AddStage(stage as ILinkStageInit);
			if (all || typeof(T) == typeof(IHandlersStageInit)) AddStage(stage as IHandlersStageInit);
			if (all || typeof(T) == typeof(IComponentStageInit)) AddStage(stage as IComponentStageInit);
		}

		/// <summary>
		/// A part is kept once per stage, so registering it again (a subclass adding itself after
		/// its base did) does not run the stage twice.
		/// </summary>
		private static void _Add<T>(List<T> list, T stage) where T : class
		{
			if (stage != null && !list.Contains(stage))
			{
				list.Add(stage);
			}
		}

		#endregion

		/// <summary>
		/// Sets up an object made during play: its parts register (InitContext), and only the new
		/// entries run, stage by stage, and are removed. On the dev path Awake and Start do it.
		/// </summary>
		public void InitFlow(GameObject gameObject)
		{
			if (dev)
			{
				return;
			}

			ContextManager cm = contextManager;

			int services = cm.services.Count;
			int renderers = cm.renderers.Count;
			int broadcast = cm.broadcast.Count;
			int links = cm.links.Count;
			int handlers = cm.handlers.Count;
			int components = cm.components.Count;

			gameObject.BroadcastMessage("InitContext", SendMessageOptions.DontRequireReceiver);

			_Run(cm.services, services, s => s.ServiceStageInit());
			_Run(cm.renderers, renderers, s => s.RendererStageInit());
			_Run(cm.broadcast, broadcast, s => s.BroadcastStageInit());
			_Run(cm.links, links, s => s.LinkStageInit());
			_Run(cm.handlers, handlers, s => s.HandlersStageInit());
			_Run(cm.components, components, s => s.ComponentStageInit());
		}

		private static void _Run<T>(List<T> list, int from, Action<T> init)
		{
			int to = list.Count;
			for (int i = from; i < to; i++)
			{
				init(list[i]);
			}
			list.RemoveRange(from, to - from);
		}
	}
}

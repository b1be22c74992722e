// Stand-in for FairyGUI (a UI library no registry serves): Window, a shown panel holding a content pane.
namespace FairyGUI
{
	/// <summary>A window: OnInit on first show (it sets contentPane), OnShown and OnShowUpdate on showing, OnUpdate every frame while shown,
	/// OnHide on hiding; a click on closeButton hides it; a modal window blocks clicks to the windows under it.</summary>
	public class Window : GComponent
	{
		GComponent _contentPane;
		GObject _closeButton;
		bool _inited;
		bool _modal;
		object[] _showArgs = new object[0];
		public bool bringToFontOnClick = true;
		public bool draggable;

		public Window()
		{
		}

		public GComponent contentPane
		{
			get { return _contentPane; }
			set
			{
				if (_contentPane == value)
					return;
				if (_contentPane != null)
					RemoveChild(_contentPane);
				_contentPane = value;
				if (_contentPane != null)
				{
					AddChild(_contentPane);
					SetSize(_contentPane.width, _contentPane.height);
				}
			}
		}

		public GObject closeButton
		{
			get { return _closeButton; }
			set
			{
				if (_closeButton != null)
					_closeButton.onClick.Remove(CloseEventHandler);
				_closeButton = value;
				if (_closeButton != null)
					_closeButton.onClick.Add(CloseEventHandler);
			}
		}

		void CloseEventHandler()
		{
			Hide();
		}

		public bool modal { get { return _modal; } set { _modal = value; } }
		public bool isShowing { get { return parent != null; } }
		public bool isTop { get { return parent != null && GRoot.inst.GetTopWindow() == this; } }

		/// <summary>Runs OnInit once.</summary>
		public void Init()
		{
			if (_inited)
				return;
			_inited = true;
			OnInit();
		}

		public void Show(params object[] objs)
		{
			ShowOrUpdate(objs);
		}

		/// <summary>Shows the window if hidden (on the root first, as FairyGUI adds it to the stage before OnInit; OnInit the first time, then OnShown(objs)) and brings it to the front; then OnShowUpdate(objs).</summary>
		public void ShowOrUpdate(params object[] objs)
		{
			objs = objs ?? new object[0];
			if (!isShowing)
			{
				_showArgs = objs;
				GRoot.inst.ShowWindow(this);
				Init();
				DoShowAnimation();
			}
			else
				GRoot.inst.ShowWindow(this);
			OnShowUpdate(objs);
		}

		public void Hide()
		{
			if (isShowing)
				DoHideAnimation();
		}

		public void HideImmediately()
		{
			GRoot.inst.HideWindowImmediately(this);
		}

		public void BringToFront()
		{
			GRoot.inst.BringToFront(this);
		}

		public void MidBottom()
		{
			GObject r = GRoot.inst;
			SetXY((int)((r.width - width) / 2), (int)(r.height - height));
		}

		public void RightBottom()
		{
			GObject r = GRoot.inst;
			SetXY((int)(r.width - width), (int)(r.height - height));
		}

		public void LeftBottom()
		{
			SetXY(0, (int)(GRoot.inst.height - height));
		}

		protected virtual void OnInit()
		{
		}

		protected virtual void OnShown(params object[] objs)
		{
		}

		protected virtual void OnShowUpdate(params object[] objs)
		{
		}

		protected virtual void OnHide()
		{
		}

		protected virtual void OnUpdate()
		{
		}

		protected virtual void DoShowAnimation()
		{
			OnShown(_showArgs);
		}

		protected virtual void DoHideAnimation()
		{
			HideImmediately();
		}

		internal void CallOnHide()
		{
			OnHide();
		}

		internal void CallOnUpdate()
		{
			OnUpdate();
		}

		public override void Dispose()
		{
			if (isShowing)
				HideImmediately();
			base.Dispose();
		}
	}
}

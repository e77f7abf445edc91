/*
 * Shows a popup with details of one airing in three columns. The left column holds a description
 * control, a Watch button and a three-entry menu. The middle column stacks the details, cast and
 * photos panels in one spot with only one visible. The right column lists up to five following
 * airings. InitControls builds everything, then starts a background thread that fetches
 * TvProgramDetails and hands them to the three middle panels while a busy animation runs. Choosing
 * a cast member covers the cast panel with a CelebrityInfoControl whose back button returns to the
 * cast. Close disposes the dialog before closing it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Actions;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls.ActionList;
using FENTETRO.Nevo.EPG;
using FENTETRO.Nevo.Helpers;
using FENTETRO.NevoCommon.Actions;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services;
using FENTETRO.Services.EPG.Model;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;

namespace FENTETRO.Nevo.Controls.EPG.About
{
	internal class ProgramInfoDialogBox : PopupBox, IDisposable
	{
		#region Constants

		private const int ActionItemHeight = 40;
		public const int MarginTop = 65;
		private const int NextItemsCount = 5;

		#endregion

		#region Fields

		private Button _btnClose;
		private BusyAnimation _busy;
		private CastCrewControl _casts;
		private CelebrityInfoControl _celebrity;
		private Panel _containerRight;
		private Room _currentRoom;
		private ProgramDescriptionControl _description;
		private ProgramDetailsControl _details;
		private List<NextProgramControl> _nextControls;
		private PhotosControl _photos;
		private TvProgramDetails _programDetails;

		/// <summary>
		/// Cleared by ThreadLoad when it finishes, so Dispose aborts only a thread that is still
		/// loading.
		/// </summary>
		private Thread _threadLoading;
		private NevoAction.NevoActionCallback _macroResultCallback;
		private Button _btnWatch;
		private TvChannel _channel;
		protected TvAiring _airing;

		#endregion

		#region Constructors and Destructors

		public ProgramInfoDialogBox(Room current, NevoTheme theme, TvChannel channel, TvAiring airing, int width = 750, int height = 400)
			: base(theme, width, height)
		{
			_currentRoom = current;
			_theme = theme;
			_channel = channel;
			_airing = airing;
			_nextControls = new List<NextProgramControl>();
			// One delegate instance is created here and passed to every macro built by the Watch
			// button.
			_macroResultCallback = new NevoAction.NevoActionCallback(NevoActionCallback);
			InitControls(current, width, height);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// ShowPanel also disposes the celebrity panel through CloseCelebrityInfo, so returning to
		/// the cast leaves no celebrity control behind.
		/// </summary>
		private void CelebrityControlClosed()
		{
			ShowPanel(_casts);
		}

		private void CloseCelebrityInfo()
		{
			if (_celebrity != null)
			{
				_celebrity.Visible = false;
				_celebrity.Dispose();
				_celebrity = null;
			}
		}

		private ActionList<ListItem> InitMenu(int width, int height)
		{
			// The first entry is marked current, which matches the details panel being the only
			// middle panel visible after InitControls.
			List<ListItemData> items = new List<ListItemData>()
			{
				new ListItemData()
				{
					Action = new ListItemAction(onAboutAction),
					Enabled = true,
					Icon = NevoTheme.Setup.info,
					IconDown = NevoTheme.Setup.info_blue,
					Text = NevoStringManager.GetResourceString("AboutMenuItemText"),
					IsCurrent = true,
					Width = width,
					Height = ActionItemHeight,
					Theme= _theme,
				},
				new ListItemData()
				{
					Action = new ListItemAction(onCastAction),
					Enabled = true,
					Icon = NevoTheme.Setup.castandcrew,
					IconDown = NevoTheme.Setup.castandcrew_blue,
					Text = NevoStringManager.GetResourceString("CastMenuItemText"),
					Width = width,
					Height = ActionItemHeight,
					Theme = _theme,
				},
				 new ListItemData()
				{
					Action = new ListItemAction(onPhotoAction),
					Enabled = true,
					Icon = NevoTheme.Setup.photos,
					IconDown = NevoTheme.Setup.photos_blue,
					Text = NevoStringManager.GetResourceString("PhotoMenuItemText"),
					Width = width,
					Height = ActionItemHeight,
					Theme = _theme,
				}
			};
			ActionList<ListItem> list = new ActionList<ListItem>(_theme, items, width, height);
			return list;
		}

		private void onAboutAction(ListItem sender)
		{
			ShowPanel(_details);
		}

		private void onCastAction(ListItem sender)
		{
			ShowPanel(_casts);
		}

		/// <summary>
		/// The celebrity panel takes the cast panel's exact position and size and covers it while
		/// the cast panel is hidden. A null celebrity is ignored.
		/// </summary>
		private void OnCelebritySelected(CelebrityInfo celebrity)
		{
			if (celebrity != null)
			{
				_casts.Visible = false;
				_celebrity = new CelebrityInfoControl(_theme, celebrity, _casts.Width, _casts.Height);
				Add(_casts.X, _casts.Y, _celebrity);
				_celebrity.BackButtonClicked += CelebrityControlClosed;
			}
		}

		private void onPhotoAction(ListItem sender)
		{
			ShowPanel(_photos);
		}

		/// <summary>
		/// Invoked when a Watch macro reports its result; it releases the pressed state that
		/// OnWatchNowButtonClicked set.
		/// </summary>
		private void NevoActionCallback(object sender)
		{
			try
			{
				if (_btnWatch != null)
				{
					_btnWatch.IsPressed = false;
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.ToString());
			}
		}

		private void OnWatchNowButtonClicked(Button sender)
		{
			try
			{
				// The channel's display number is the value the tuning macro uses.
				string channelNumber = _channel.DisplayChannel;
				List<NevoAction> actions = ChannelFavoriteHelper.CreateChannelFavoriteMacro(
					_currentRoom.ChanTuningDevice,
					_currentRoom.ChanTuningDevice.TuningBehavior,
					channelNumber,
					this,
					_macroResultCallback);
				// The button stays pressed only when a macro was built and accepted by the action
				// manager. Failures are logged and leave it unpressed.
				if (actions != null && NevoActionManager.Singleton.AddActions(actions))
				{
					_btnWatch.IsPressed = true;
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Hides all three middle panels and removes any celebrity panel before showing the chosen
		/// one, so at most one of them is visible.
		/// </summary>
		private void ShowPanel(Panel selected)
		{
			_photos.Visible = false;
			_details.Visible = false;
			_casts.Visible = false;
			CloseCelebrityInfo();
			selected.Visible = true;
			Debug.DebugWriteLine("----- Program Info: ShowPanel" + selected.X + ", " + selected.Width);
		}

		/// <summary>
		/// Runs on a separate thread and calls SetProgramDetails on the panels from that thread.
		/// The airing time is converted to UTC for the request, and the elapsed ticks are logged.
		/// </summary>
		private void ThreadLoad()
		{
			try
			{
				int tick = Environment.TickCount;
				Debug.DebugWriteLine("-----------  LOADING PROGRAM DETAILS ------------------------");
				_programDetails = RoviDataManager.Instance.GetProgramDetails(_airing.ProgramId, _airing.AiringTime.ToUniversalTime());
				Debug.DebugWriteLine("-----------  LOADING PROGRAM DETAILS FINISHED : " + (Environment.TickCount - tick));
				// Skips updating the panels when the dialog was disposed while the request was
				// running.
				if (_disposed == false && _programDetails != null)
				{
					_details.SetProgramDetails(_programDetails);
					_casts.SetProgramDetails(_programDetails);
					_photos.SetProgramDetails(_programDetails);
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.ToString());
			}
			finally
			{
				// The busy animation stops whether loading succeeded, returned null or threw.
				_busy.Stop();
				_threadLoading = null;
			}
		}

		/// <summary>
		/// Forwards the favorite toggle together with the channel's favorite name.
		/// </summary>
		private void _description_FavoriteChannelClicked(bool b)
		{
			if (FavoriteChecked != null)
			{
				FavoriteChecked(_channel.ChannelFavoriteName, b);
			}
		}

		private void _description_ProgramLiked(bool b)
		{
		}

		#endregion

		#region Protected methods

		protected virtual void InitControls(Room current, int width, int height)
		{
			TvProgram p = null;
			// p stays null when the program is not known to ProgramManager; ProgramDetailsControl
			// accepts a null program.
			if (ProgramManager.Instance.Contains(_airing.ProgramId))
				p = ProgramManager.Instance[_airing.ProgramId];

			_btnClose = _theme.CreateDialogCloseButton();
			_btnClose.Clicked += new ButtonDelegate(_close_Clicked);
			// Sets the close button 5 pixels past the right edge and centres it in the top
			// MarginTop band, raised by 5; a 30-pixel button gets y = (65 - 30) / 2 - 5 = 12.
			Add(Width - _btnClose.Width + 5, (MarginTop - _btnClose.Height) / 2 - 5, _btnClose);

			//Left panel
			Panel leftPanel = new Panel(200, height - 45);
			Add(15, 15, leftPanel);

			_description = new ProgramDescriptionControl(current, _theme, _airing, 200, 100, _channel.DisplayChannel);

			leftPanel.Add(0, 0, _description);
			_description.FavoriteChannelClicked += _description_FavoriteChannelClicked;
			_description.ProgramLiked += _description_ProgramLiked;

			_btnWatch = _theme.CreateDialogButton(StringResourcesManager.GetResourceString("WatchBtnText"));
			leftPanel.Add((leftPanel.Width - _btnWatch.Width) / 2, _description.Height + 20, _btnWatch);
			_btnWatch.Clicked += OnWatchNowButtonClicked;
			// The menu fills whatever height is left in the left column below the Watch button.
			int top = _btnWatch.Y + _btnWatch.Height + 10;
			leftPanel.Add(0, top, InitMenu(leftPanel.Width, leftPanel.Height - top));

			//Middle panel
			_details = new ProgramDetailsControl(current, p, _theme, 300, height - 45);
			Add(leftPanel.Right + 15, 15, _details);

			_casts = new CastCrewControl(current, _airing.AiringTime, _theme, 300, height - 45);
			Add(_details.X, 15, _casts);
			_casts.Visible = false;
			_casts.CelebritySelected += OnCelebritySelected;

			//Photos
			_photos = new PhotosControl(_theme, 300, height - 45);
			Add(_details.X, 15, _photos);
			_photos.Visible = false;

			//Right panel
			_containerRight = new Panel(205, height - 60);
			Add(_details.Right + 15, 45, _containerRight);

			Image imgShadow = new Image(_theme[NevoTheme.Setup.columnshadow]);
			imgShadow.Height = _containerRight.Height;
			_containerRight.Add(0, 0, imgShadow);

			string channelName = ChannelUIHelper.GetChannelName(_airing.ChannelKey);
			string title = string.Format(NevoStringManager.GetResourceString("UpNext"), channelName);
			Text txtTitle = new Text(_theme.GetFont(14), title);
			txtTitle.Truncate = true;
			Label lblTitle = new Label(txtTitle, _containerRight.Width - 20, 18);
			lblTitle.LabelAlignnment = Alignment.Near;
			_containerRight.Add(0, 0, txtTitle);

			TvAiring next = _airing.Next;
			// Each upcoming-airing row is about half the list height plus 5; with a 340 container
			// and an 18-pixel title, hh = 161 + 5 = 166.
			int hh = (_containerRight.Height - txtTitle.Height) / 2 + 5;
			int ww = _containerRight.Width;
			ListPanel list = new ListPanel(ww, _containerRight.Height - txtTitle.Height - 10, Orientation.Vertical);
			list.ItemSize = new System.Drawing.Size(ww, hh);
			NextProgramControl item;
			NextProgramControl preItem = null;
			for (int i = 0; i < NextItemsCount; i++)
			{
				// next advances only when an item is added. An airing whose program is unknown
				// therefore stops the list, and the remaining iterations add nothing.
				if (next != null && ProgramManager.Instance.Contains(next.ProgramId))
				{
					item = new NextProgramControl(current, next, _theme, ww, hh, (i == 0));
					_nextControls.Add(item);
					// The first two items load their details immediately. From the third item on,
					// each new item is set as NextControl of the item before it.
					if (i == 0 || i == 1)
					{
						item.LoadProgramDetail();
					}
					else if (preItem != null)
					{
						preItem.NextControl = item;
					}
					list.Add(item);
					preItem = item;
					next = next.Next;
				}
			}
			_containerRight.Add(0, txtTitle.Height + 10, list);

			_busy = _theme.CreateBusyAnimation();
			Add(CenterX - _busy.CenterX, CenterY - _busy.CenterY, _busy);
			_busy.Start(5, 10000);

			// Started last, so the three middle panels and the busy animation exist before
			// ThreadLoad uses them.
			_threadLoading = new Thread(ThreadLoad);
			_threadLoading.Start();
		}

		public event FavoriteChecked FavoriteChecked;

		protected void _close_Clicked(Button sender)
		{
			Close(PopupResult.Secondary);
		}

		#endregion

		#region Overriden methods

		/// <summary>
		/// Disposes first, which also aborts a running load, and then lets the base class close the
		/// popup.
		/// </summary>
		public override void Close(PopupResult r)
		{
			Dispose();
			base.Close(r);
		}

		public override void Dispose()
		{
			base.Dispose();
			Debug.DebugWriteLine("**************** Disposing Program Info Dialog **********************");
			try
			{
				// Aborts the loader only while it is still running; anything thrown by the abort
				// is logged.
				if (_threadLoading != null && _threadLoading.IsAlive)
					_threadLoading.Abort();
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.ToString());
			}

			if (_details != null) _details.Dispose();
			if (_nextControls != null && _nextControls.Count > 0)
			{
				_nextControls.ForEach(t => t.Dispose());
			}
			if (_casts != null)
			{
				_casts.Dispose();
				_casts = null;
			}
			if (_celebrity != null)
			{
				_celebrity.Dispose();
			}
		}

		public override bool Draw(int deltaMs)
		{
			return base.Draw(deltaMs);
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Pushes the like and favorite states into the left-column description control.
		/// </summary>
		public void SetProgramStatus(bool likeit, bool favorite)
		{
			_description.Likeit = likeit;
			_description.IsFavoriteChannel = favorite;
		}

		/// <summary>
		/// Restarts or stops the same busy animation that the background load uses.
		/// </summary>
		public void ShowBusy(bool show)
		{
			if (show)
			{
				_busy.Start(5, 12000);
			}
			else
			{
				_busy.Stop();
			}
		}
		#endregion
	}
}

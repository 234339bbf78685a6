/*
 * Builds a small, fixed-size dialog that stays on top of other windows: a bold caption label, a
 * body label and one button sit over a panel that fills the client area and paints a linear
 * gradient. The public string and colour properties forward to the labels and the nested panel
 * through static one-line helpers, which cast an object argument to the control type they need.
 * The constructor runs Bootstrap.Initializer.Prepare and then InitializeComponent, which builds
 * and lays out the controls. Clicking the button closes the form. The panel keeps its gradient
 * settings in fields, repaints whenever one changes, and turns them into a brush on each paint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ProgressBarApp
{
	internal partial class MessageBoxForm : Form
	{
		/// <summary>
		/// Dispose releases this only when disposing and the field is non-null; InitializeComponent
		/// does not create it.
		/// </summary>
		private global::System.ComponentModel.Container components;

		/// <summary>
		/// Docked to fill the form and parent of the other three controls, so its gradient shows
		/// through the transparent labels.
		/// </summary>
		private GradientPanel panel1;

		/// <summary>
		/// Tab index 0, so it gets focus before either label; anchored top, bottom and right so it
		/// keeps its offset from the lower-right corner.
		/// </summary>
		private Button button1;

		/// <summary>
		/// Caption label: bold, centred text across the top. It backs both Snag_Caption and
		/// MessageBoxCaption.
		/// </summary>
		private Label label1;

		/// <summary>
		/// Body label, anchored on all four sides so it grows with the form. It backs both
		/// Snag_Text and MessageBoxText.
		/// </summary>
		private Label label2;

		/// <summary>
		/// Snag_Caption and MessageBoxCaption read and write the same label1 text, so a value set
		/// through either one is seen through both.
		/// </summary>
		public string Snag_Caption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)MessageBoxForm.GetControlText(label1);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				MessageBoxForm.SetControlText(label1, value);
			}
		}

		public string MessageBoxCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)MessageBoxForm.GetControlText(label1);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				MessageBoxForm.SetControlText(label1, value);
			}
		}

		/// <summary>
		/// Snag_Text and MessageBoxText share label2 in the same way.
		/// </summary>
		public string Snag_Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)MessageBoxForm.GetControlText(label2);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				MessageBoxForm.SetControlText(label2, value);
			}
		}

		public string MessageBoxText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)MessageBoxForm.GetControlText(label2);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				MessageBoxForm.SetControlText(label2, value);
			}
		}

		/// <summary>
		/// Both begin-colour properties reach panel1 through its setter, which invalidates the
		/// panel, so a new colour appears on the next paint.
		/// </summary>
		public Color Gradient_Begin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return MessageBoxForm.GetGradientBegin(panel1);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				MessageBoxForm.SetGradientBegin(panel1, value);
			}
		}

		public Color MessageBoxGradientBegin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return MessageBoxForm.GetGradientBegin(panel1);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				MessageBoxForm.SetGradientBegin(panel1, value);
			}
		}

		/// <summary>
		/// Both end-colour properties share panel1's end colour and repaint the same way.
		/// </summary>
		public Color MessageBoxGradientEnd
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return MessageBoxForm.GetGradientEnd(panel1);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				MessageBoxForm.SetGradientEnd(panel1, value);
			}
		}

		public Color Gradient_End
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return MessageBoxForm.GetGradientEnd(panel1);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				MessageBoxForm.SetGradientEnd(panel1, value);
			}
		}

		/// <summary>
		/// InitializeComponent must run before any property above is used: until then panel1 and
		/// the labels are null, and the helper's Text or colour access throws
		/// NullReferenceException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MessageBoxForm()
		{
			MessageBoxForm.RunStartupCheck();
			this.InitializeComponent();
		}

		/// <summary>
		/// The container is released only on an explicit dispose, not during finalization;
		/// base.Dispose then disposes the child controls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				MessageBoxForm.DisposeContainer(this.components);
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Suspends layout on the panel and the form so the property changes don't each trigger a
		/// relayout. It then configures the panel, the labels and the button, adds the panel to the
		/// form and resumes without forcing layout. The panel gets a white-to-RGB(157,211,252)
		/// horizontal gradient, which replaces its constructor defaults. Sizes fit a 282x154 client
		/// area: the button at (200,127), sized 75x20, ends at 275 and 147, which leaves 7 pixels
		/// to the right and bottom edges. Names, texts and the caption font family come from
		/// numbered StringTable lookups.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.panel1 = new GradientPanel();
			this.label2 = new global::System.Windows.Forms.Label();
			this.label1 = new global::System.Windows.Forms.Label();
			this.button1 = new global::System.Windows.Forms.Button();
			MessageBoxForm.SuspendPanelLayout(this.panel1);
			MessageBoxForm.SuspendFormLayout(this);
			MessageBoxForm.SetGradientBegin(this.panel1, MessageBoxForm.GetWhiteColor());
			MessageBoxForm.AddControl(MessageBoxForm.GetControls(this.panel1), this.label2);
			MessageBoxForm.AddControl(MessageBoxForm.GetControls(this.panel1), this.label1);
			MessageBoxForm.AddControl(MessageBoxForm.GetControls(this.panel1), this.button1);
			MessageBoxForm.SetIsDiagonal(this.panel1, false);
			MessageBoxForm.SetForwardDiagonal(this.panel1, true);
			MessageBoxForm.SetDock(this.panel1, global::System.Windows.Forms.DockStyle.Fill);
			MessageBoxForm.SetGradientEnd(this.panel1, MessageBoxForm.ColorFromRgb(157, 211, 252));
			MessageBoxForm.SetIsHorizontal(this.panel1, true);
			MessageBoxForm.SetBeginToEnd(this.panel1, true);
			MessageBoxForm.SetLocation(this.panel1, new global::System.Drawing.Point(0, 0));
			MessageBoxForm.SetControlName(this.panel1, StringTable.StringLookup.GetString(13906));
			MessageBoxForm.SetUseBellShape(this.panel1, false);
			MessageBoxForm.SetSize(this.panel1, new global::System.Drawing.Size(282, 154));
			MessageBoxForm.SetTabIndex(this.panel1, 0);
			MessageBoxForm.SetAnchor(this.label2, global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left | global::System.Windows.Forms.AnchorStyles.Right);
			MessageBoxForm.SetBackColor(this.label2, MessageBoxForm.GetTransparentColor());
			MessageBoxForm.SetLocation(this.label2, new global::System.Drawing.Point(8, 32));
			MessageBoxForm.SetControlName(this.label2, StringTable.StringLookup.GetString(13922));
			MessageBoxForm.SetSize(this.label2, new global::System.Drawing.Size(268, 88));
			MessageBoxForm.SetTabIndex(this.label2, 2);
			MessageBoxForm.SetControlText(this.label2, StringTable.StringLookup.GetString(13938));
			MessageBoxForm.SetAnchor(this.label1, global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left | global::System.Windows.Forms.AnchorStyles.Right);
			MessageBoxForm.SetBackColor(this.label1, MessageBoxForm.GetTransparentColor());
			MessageBoxForm.SetFont(this.label1, new global::System.Drawing.Font(StringTable.StringLookup.GetString(14104), 8.25f, global::System.Drawing.FontStyle.Bold, global::System.Drawing.GraphicsUnit.Point, 0));
			MessageBoxForm.SetLocation(this.label1, new global::System.Drawing.Point(0, 8));
			MessageBoxForm.SetControlName(this.label1, StringTable.StringLookup.GetString(14148));
			MessageBoxForm.SetSize(this.label1, new global::System.Drawing.Size(280, 16));
			MessageBoxForm.SetTabIndex(this.label1, 1);
			MessageBoxForm.SetControlText(this.label1, StringTable.StringLookup.GetString(14164));
			MessageBoxForm.SetTextAlign(this.label1, global::System.Drawing.ContentAlignment.TopCenter);
			MessageBoxForm.SetAnchor(this.button1, global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Right);
			MessageBoxForm.SetBackColor(this.button1, MessageBoxForm.GetSystemControlColor());
			MessageBoxForm.SetLocation(this.button1, new global::System.Drawing.Point(200, 127));
			MessageBoxForm.SetControlName(this.button1, StringTable.StringLookup.GetString(14210));
			MessageBoxForm.SetSize(this.button1, new global::System.Drawing.Size(75, 20));
			MessageBoxForm.SetTabIndex(this.button1, 0);
			MessageBoxForm.SetControlText(this.button1, StringTable.StringLookup.GetString(14228));
			MessageBoxForm.SetUseVisualStyleBackColor(this.button1, false);
			MessageBoxForm.AddClickHandler(this.button1, new global::System.EventHandler(this.button1_Click));
			MessageBoxForm.SetAutoScaleBaseSize(this, new global::System.Drawing.Size(5, 13));
			MessageBoxForm.SetClientSize(this, new global::System.Drawing.Size(282, 154));
			MessageBoxForm.AddControl(MessageBoxForm.GetFormControls(this), this.panel1);
			MessageBoxForm.SetFormBorderStyle(this, global::System.Windows.Forms.FormBorderStyle.FixedToolWindow);
			MessageBoxForm.SetFormName(this, StringTable.StringLookup.GetString(14236));
			MessageBoxForm.SetShowIcon(this, false);
			MessageBoxForm.SetStartPosition(this, global::System.Windows.Forms.FormStartPosition.CenterScreen);
			MessageBoxForm.SetTopMost(this, true);
			MessageBoxForm.ResumePanelLayout(this.panel1, false);
			MessageBoxForm.ResumeFormLayout(this, false);
		}

		/// <summary>
		/// Close hides and returns from a form shown with ShowDialog; a modeless form is disposed
		/// instead.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void button1_Click(object sender, EventArgs e)
		{
			MessageBoxForm.CloseForm(this);
		}

		/// <summary>
		/// These helpers each cast their object argument to the needed type, so the wrong kind of
		/// object throws InvalidCastException; they add no other behaviour.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetControlText(object e) => ((Control)e).Text;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlText(object e, object o)
		{
			((Control)e).Text = (string)o;
		}

		/// <summary>
		/// These call the panel's own accessors, so setting a colour here also triggers a repaint.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Color GetGradientBegin(object e) => ((GradientPanel)e).GetGradientBegin();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetGradientBegin(object e, Color o) => ((GradientPanel)e).SetGradientBegin(o);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Color GetGradientEnd(object e) => ((GradientPanel)e).GetGradientEnd();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetGradientEnd(object e, Color o) => ((GradientPanel)e).SetGradientEnd(o);

		/// <summary>
		/// Runs once per form construction, before any child control exists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RunStartupCheck()
		{
			Bootstrap.Initializer.Prepare();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DisposeContainer(object e)
		{
			((Container)e).Dispose();
		}

		/// <summary>
		/// Both suspend helpers make the same call; each must be paired with the matching Resume
		/// call at the end of InitializeComponent.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SuspendPanelLayout(object e)
		{
			((Control)e).SuspendLayout();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SuspendFormLayout(object e)
		{
			((Control)e).SuspendLayout();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Color GetWhiteColor()
		{
			return Color.White;
		}

		/// <summary>
		/// Returns the panel's child collection, so AddControl places the labels and button inside
		/// the panel rather than directly on the form.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetControls(object e) => ((Control)e).Controls;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddControl(object e, object o)
		{
			((Control.ControlCollection)e).Add((Control)o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetIsDiagonal(object e, bool o)
		{
			((GradientPanel)e).SetIsDiagonal(o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetForwardDiagonal(object e, bool o)
		{
			((GradientPanel)e).SetForwardDiagonal(o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetDock(object e, DockStyle o)
		{
			((Control)e).Dock = o;
		}

		/// <summary>
		/// Alpha stays fully opaque; each component must lie in 0 to 255, or Color.FromArgb throws
		/// ArgumentException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Color ColorFromRgb(int e, int o, int w)
		{
			return Color.FromArgb(e, o, w);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetIsHorizontal(object e, bool o)
		{
			((GradientPanel)e).SetIsHorizontal(o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetBeginToEnd(object e, bool o)
		{
			((GradientPanel)e).SetBeginToEnd(o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLocation(object e, Point o)
		{
			((Control)e).Location = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlName(object e, object o)
		{
			((Control)e).Name = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetUseBellShape(object e, bool o)
		{
			((GradientPanel)e).SetUseBellShape(o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSize(object e, Size o)
		{
			((Control)e).Size = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTabIndex(object e, int o)
		{
			((Control)e).TabIndex = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAnchor(object e, AnchorStyles o)
		{
			((Control)e).Anchor = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Color GetTransparentColor()
		{
			return Color.Transparent;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetBackColor(object e, Color o)
		{
			((Control)e).BackColor = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFont(object e, object o)
		{
			((Control)e).Font = (Font)o;
		}

		/// <summary>
		/// Needs a Label; it is used only to centre the caption.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTextAlign(object e, ContentAlignment o)
		{
			((Label)e).TextAlign = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Color GetSystemControlColor()
		{
			return SystemColors.Control;
		}

		/// <summary>
		/// With false, the button paints with the BackColor set just before instead of the
		/// visual-style theme.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetUseVisualStyleBackColor(object e, bool o)
		{
			((ButtonBase)e).UseVisualStyleBackColor = o;
		}

		/// <summary>
		/// Subscribes with +=, so every call adds one more invocation of the handler.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddClickHandler(object e, object o)
		{
			((Control)e).Click += (EventHandler)o;
		}

		/// <summary>
		/// The 5x13 base size is the font cell the form scales its layout from when the system font
		/// differs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAutoScaleBaseSize(object e, Size o)
		{
			((Form)e).AutoScaleBaseSize = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetClientSize(object e, Size o)
		{
			((Form)e).ClientSize = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFormControls(object e) => ((Control)e).Controls;

		/// <summary>
		/// The fixed tool-window border gives a small title bar and a window the user can't resize.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFormBorderStyle(object e, FormBorderStyle o)
		{
			((Form)e).FormBorderStyle = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFormName(object e, object o)
		{
			((Control)e).Name = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetShowIcon(object e, bool o)
		{
			((Form)e).ShowIcon = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetStartPosition(object e, FormStartPosition o)
		{
			((Form)e).StartPosition = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTopMost(object e, bool o)
		{
			((Form)e).TopMost = o;
		}

		/// <summary>
		/// Passing false resumes layout without forcing an immediate layout pass.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ResumePanelLayout(object e, bool o)
		{
			((Control)e).ResumeLayout(o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ResumeFormLayout(object e, bool o)
		{
			((Control)e).ResumeLayout(o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CloseForm(object e)
		{
			((Form)e).Close();
		}

		internal partial class GradientPanel : Panel
		{
			/// <summary>
			/// The two colours fed to the brush; beginToEnd decides which one lands at the start
			/// edge.
			/// </summary>
			private Color gradientBegin;
			private Color gradientEnd;
			/// <summary>
			/// Chooses horizontal over vertical, unless isDiagonal overrides it.
			/// </summary>
			private bool isHorizontal;
			private bool beginToEnd;
			private bool isDiagonal;
			private bool forwardDiagonal;
			/// <summary>
			/// When set, OnPaint gives the brush a bell-shaped blend instead of a straight ramp.
			/// </summary>
			private bool useBellShape;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[SpecialName]
			public Color GetGradientBegin() => gradientBegin;

			/// <summary>
			/// Every setter stores its value and then invalidates, so the panel repaints with the
			/// new setting; getters have no side effects.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			[SpecialName]
			public void SetGradientBegin(Color e)
			{
				gradientBegin = e;
				InvalidateControl(this);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[SpecialName]
			public bool GetUseBellShape() => useBellShape;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[SpecialName]
			public void SetUseBellShape(bool e)
			{
				useBellShape = e;
				InvalidateControl(this);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[SpecialName]
			public bool GetIsHorizontal() => isHorizontal;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[SpecialName]
			public void SetIsHorizontal(bool e)
			{
				isHorizontal = e;
				InvalidateControl(this);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[SpecialName]
			public bool GetIsDiagonal() => isDiagonal;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[SpecialName]
			public void SetIsDiagonal(bool e)
			{
				isDiagonal = e;
				InvalidateControl(this);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[SpecialName]
			public bool GetForwardDiagonal() => forwardDiagonal;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[SpecialName]
			public void SetForwardDiagonal(bool e)
			{
				forwardDiagonal = e;
				InvalidateControl(this);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[SpecialName]
			public bool GetBeginToEnd() => beginToEnd;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[SpecialName]
			public void SetBeginToEnd(bool e)
			{
				beginToEnd = e;
				InvalidateControl(this);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[SpecialName]
			public Color GetGradientEnd() => gradientEnd;

			[MethodImpl(MethodImplOptions.NoInlining)]
			[SpecialName]
			public void SetGradientEnd(Color e)
			{
				gradientEnd = e;
				InvalidateControl(this);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public GradientPanel()
			{
				RunPanelStartupCheck();
				// ResizeRedraw repaints the whole panel on every resize, so the gradient stretches
				// rather than only newly exposed strips being drawn.
				SetControlStyle(this, global::System.Windows.Forms.ControlStyles.ResizeRedraw, true);
				// DoubleBuffer, AllPaintingInWmPaint and UserPaint together make OnPaint draw
				// everything off-screen, which avoids flicker.
				SetControlStyle(this, global::System.Windows.Forms.ControlStyles.DoubleBuffer, true);
				SetControlStyle(this, global::System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
				SetControlStyle(this, global::System.Windows.Forms.ControlStyles.UserPaint, true);
				SetControlStyle(this, global::System.Windows.Forms.ControlStyles.ContainerControl, true);
				// Defaults run from the active caption colour to the control colour, horizontally.
				// The form's InitializeComponent replaces both colours.
				gradientBegin = GetActiveCaptionColor();
				gradientEnd = GetDefaultControlColor();
				isHorizontal = true;
				beginToEnd = true;
				isDiagonal = false;
				useBellShape = false;
				forwardDiagonal = true;
			}

			/// <summary>
			/// The mode is chosen in three steps: isHorizontal picks horizontal or vertical, the
			/// colours may swap, then isDiagonal overrides the mode. For example, isHorizontal
			/// true, isDiagonal true and forwardDiagonal false give BackwardDiagonal with the
			/// colours unchanged.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			protected override void OnPaint(PaintEventArgs e)
			{
				Color beginColor = this.gradientBegin;
				Color endColor = this.gradientEnd;
				LinearGradientMode linearGradientMode;
				if (this.isHorizontal)
				{
					linearGradientMode = LinearGradientMode.Horizontal;
				}
				else
				{
					linearGradientMode = LinearGradientMode.Vertical;
				}
				// beginToEnd true paints gradientBegin to gradientEnd as stored. False swaps
				// them, so the begin colour lands at the far edge.
				if (!this.beginToEnd)
				{
					beginColor = this.gradientEnd;
					endColor = this.gradientBegin;
				}
				// With isDiagonal set, the direction turns diagonal and overrides isHorizontal,
				// and forwardDiagonal chooses forward or backward diagonal.
				if (this.isDiagonal)
				{
					if (this.forwardDiagonal)
					{
						linearGradientMode = LinearGradientMode.ForwardDiagonal;
					}
					else
					{
						linearGradientMode = LinearGradientMode.BackwardDiagonal;
					}
				}
				// LinearGradientBrush throws on a rectangle with zero width or height, so a
				// collapsed panel paints nothing.
				if (GetWidth(this) <= 0)
				{
					return;
				}
				if (GetHeight(this) <= 0)
				{
					return;
				}
				// The rectangle covers the whole panel, not just the clip area, so each repainted
				// strip takes its colour from the same full-size gradient.
				Rectangle clientRectangle = new Rectangle(0, 0, GetWidth(this), GetHeight(this));
				LinearGradientBrush linearGradientBrush = new LinearGradientBrush(clientRectangle, beginColor, endColor, linearGradientMode);
				if (this.useBellShape)
				{
					// With focus 0.7, the end colour peaks 70% of the way along the gradient and
					// falls back to the begin colour at both edges.
					SetBellShape(linearGradientBrush, 0.7f);
				}
				FillRect(GetGraphics(e), linearGradientBrush, clientRectangle);
				// The brush holds a GDI+ resource, so it is disposed as soon as the fill
				// completes.
				linearGradientBrush.Dispose();
				new SolidBrush(GetForeColor(this)).Dispose();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void InvalidateControl(object e)
			{
				((Control)e).Invalidate();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void RunPanelStartupCheck()
			{
				Bootstrap.Initializer.Prepare();
			}

			/// <summary>
			/// SetStyle is protected on Control, so this call has to be made from inside the
			/// Control subclass.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetControlStyle(object e, ControlStyles o, bool w)
			{
				((GradientPanel)e).SetStyle(o, w);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static Color GetActiveCaptionColor()
			{
				return SystemColors.ActiveCaption;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static Color GetDefaultControlColor()
			{
				return SystemColors.Control;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int GetWidth(object e) => ((Control)e).Width;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int GetHeight(object e) => ((Control)e).Height;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetGraphics(object e) => ((PaintEventArgs)e).Graphics;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void FillRect(object e, object o, Rectangle w)
			{
				((Graphics)e).FillRectangle((Brush)o, w);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetBellShape(object e, float o)
			{
				((LinearGradientBrush)e).SetSigmaBellShape(o);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static Color GetForeColor(object e) => ((Control)e).ForeColor;
		}
	}
}

/*
 * Holds one colour in MyColor and shows it as the back colour of a bordered text box. The button
 * opens a colour dialog, and a colour picked with OK goes through the Color setter, which repaints
 * the swatch and raises ColorChanged. Code that sets Color raises the event too, even for an
 * unchanged value.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace zaltaRel
{
	public class ALGateColorPicker : System.Windows.Forms.UserControl
	{
		protected System.Windows.Forms.Button btnChoose;
		protected System.Windows.Forms.TextBox txtColorBox;
		protected System.Windows.Forms.ColorDialog ColorPicker;
	    //delegate/event to let people know we changed
	    public event EventHandler ColorChanged;

		protected System.ComponentModel.Container components = null;
		/// <summary>
		/// The constructor never calls UpdateColorBox, so the swatch shows this value only after
		/// Color is first set.
		/// </summary>
		protected System.Drawing.Color MyColor = Color.White;

		public ALGateColorPicker()
		{
			InitializeComponent();

		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		public System.Drawing.Color Color
		{
			get { return MyColor; }
			set 
			{
				MyColor = value;
				UpdateColorBox();
				FireColorChanged();
			}
		}

		protected void UpdateColorBox()
		{
			txtColorBox.BackColor = MyColor;
		}

		protected void InitializeComponent()
		{
			this.txtColorBox = new System.Windows.Forms.TextBox();
			this.btnChoose = new System.Windows.Forms.Button();
			this.ColorPicker = new System.Windows.Forms.ColorDialog();
			this.SuspendLayout();
			// 
			// txtColorBox
			// 
			this.txtColorBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtColorBox.Location = new System.Drawing.Point(0, 0);
			this.txtColorBox.Name = "txtColorBox";
			this.txtColorBox.Size = new System.Drawing.Size(24, 20);
			this.txtColorBox.TabIndex = 0;
			this.txtColorBox.Text = "";
			// 
			// btnChoose
			// 
			this.btnChoose.Location = new System.Drawing.Point(32, 1);
			this.btnChoose.Name = "btnChoose";
			this.btnChoose.Size = new System.Drawing.Size(64, 20);
			this.btnChoose.TabIndex = 1;
			this.btnChoose.Text = "Choose...";
			this.btnChoose.Click += new System.EventHandler(this.btnChoose_Click);
			// 
			// ALColorPicker
			// 
			this.Controls.Add(this.btnChoose);
			this.Controls.Add(this.txtColorBox);
			this.Name = "ALColorPicker";
			this.Size = new System.Drawing.Size(96, 21);
			this.ResumeLayout(false);

		}

		protected void btnChoose_Click(object sender, System.EventArgs e)
		{
			// Cancel leaves the colour as it is and raises no event.
			if (ColorPicker.ShowDialog(this) == DialogResult.OK)
				Color = ColorPicker.Color;
		}

	    protected void FireColorChanged()
	    {
	        if (ColorChanged != null) ColorChanged(this, new EventArgs());
	    }
    }
}

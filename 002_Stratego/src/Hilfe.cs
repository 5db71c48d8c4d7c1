/*
 * A fixed-size help dialog that shows the rules for setting up, moving and fighting as scrolling
 * read-only text under a title, with one button that closes it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Stratego
{
	/// <summary>
	/// Das Hilfe-Fenster: wie man aufstellt, zieht und kämpft.
	/// </summary>
	public class Hilfe : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;

		/// <summary>
		/// All controls, the help text and both handlers are wired up in InitializeComponent.
		/// </summary>
		public Hilfe()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox1.Location = new System.Drawing.Point(8, 40);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox1.Size = new System.Drawing.Size(392, 240);
			this.textBox1.TabIndex = 2;
			this.textBox1.Text =
				"Neues Spiel: Spiel > Neu... > gegen Computer > Mittel.\r\n\r\n" +
				"Aufstellen: Ziehen Sie Ihre roten Figuren vom Regal rechts auf die unteren vier Reihen. " +
				"Die Zahl neben jeder Figur sagt, wie viele davon noch im Regal stehen. Eine Figur, die auf " +
				"eine andere rote Figur gesetzt wird, tauscht mit ihr den Platz. \"Aufstellung Zurücksetzen\" " +
				"stellt alle Figuren zurück ins Regal. Mit \"Spiel beginnen\" stellt der Computer seine blauen " +
				"Figuren verdeckt auf.\r\n\r\n" +
				"Ziehen: Eine Figur zieht ein Feld nach links, rechts, vorne oder hinten, nie in die Seen. " +
				"Der Aufklärer (2) zieht beliebig weit über freie Felder in gerader Linie. Fahne (0) und " +
				"Bomben (11) ziehen nicht.\r\n\r\n" +
				"Kämpfen: Ziehen Sie auf eine blaue Figur, um sie anzugreifen. Beide Figuren werden gezeigt; " +
				"mit \"OK\" wird der Kampf ausgetragen. Der höhere Rang gewinnt, gleiche Ränge fallen beide. " +
				"Der Spion (1) schlägt den Feldmarschall (10), wenn er angreift. Nur der Mineur (3) entschärft " +
				"eine Bombe.\r\n\r\n" +
				"Gewonnen hat, wer die gegnerische Fahne erobert oder dem Gegner keine bewegliche Figur lässt.";
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Arial", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(160, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 24);
			this.label1.TabIndex = 3;
			this.label1.Text = "Hilfe";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(136, 288);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(136, 24);
			this.button1.TabIndex = 4;
			this.button1.Text = "Schließen";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// Hilfe
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(408, 320);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Hilfe";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Hilfe";
			this.Load += new System.EventHandler(this.Hilfe_Load);
			this.ResumeLayout(false);
		}

		private void Hilfe_Load(object sender, System.EventArgs e)
		{
			// The caret at the start, so the read-only text is not shown selected
			textBox1.Select(0,0);
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			// Closing the dialog ends the ShowDialog call that opened it
			Close();
		}
	}
}

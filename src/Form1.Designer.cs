namespace LockYourMQTTSubPortYeah
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox txtSUBbox;
        private System.Windows.Forms.DataGridView DataGridViewMqtt;
        private System.Windows.Forms.Button button1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtSUBbox = new System.Windows.Forms.TextBox();
            this.DataGridViewMqtt = new System.Windows.Forms.DataGridView();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewMqtt)).BeginInit();
            this.SuspendLayout();
            // 
            // txtSUBbox
            // 
            this.txtSUBbox.Location = new System.Drawing.Point(53, 24);
            this.txtSUBbox.Margin = new System.Windows.Forms.Padding(2);
            this.txtSUBbox.Name = "txtSUBbox";
            this.txtSUBbox.Size = new System.Drawing.Size(76, 22);
            this.txtSUBbox.TabIndex = 0;
            // 
            // DataGridViewMqtt
            // 
            this.DataGridViewMqtt.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DataGridViewMqtt.Location = new System.Drawing.Point(53, 62);
            this.DataGridViewMqtt.Margin = new System.Windows.Forms.Padding(2);
            this.DataGridViewMqtt.Name = "DataGridViewMqtt";
            this.DataGridViewMqtt.RowTemplate.Height = 27;
            this.DataGridViewMqtt.Size = new System.Drawing.Size(394, 120);
            this.DataGridViewMqtt.TabIndex = 1;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(327, 26);
            this.button1.Margin = new System.Windows.Forms.Padding(2);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(108, 20);
            this.button1.TabIndex = 2;
            this.button1.Text = "CONNECT";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.btnSubscribe_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(517, 222);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.DataGridViewMqtt);
            this.Controls.Add(this.txtSUBbox);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "Form1";
            this.Text = "LOCK!!";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewMqtt)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}

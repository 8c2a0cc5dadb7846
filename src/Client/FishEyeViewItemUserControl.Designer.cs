namespace FishEyeViewer.Client
{
    partial class FishEyeViewItemUserControl
    {
        /// <summary>
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 구성 요소 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.positionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ceilingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groundToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.wallToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.overviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.singlePanoramaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.doublePanoramaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quadViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.singleRectangleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.overview3RectanglesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.singlePanorama2RectangleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cameraModelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sNF7010ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sNF8010ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setCameraToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setAsDefaultPositionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.positionToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.cameraModelToolStripMenuItem,
            this.setAsDefaultPositionToolStripMenuItem,
            this.setCameraToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(192, 136);
            // 
            // positionToolStripMenuItem
            // 
            this.positionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ceilingToolStripMenuItem,
            this.groundToolStripMenuItem,
            this.wallToolStripMenuItem});
            this.positionToolStripMenuItem.Name = "positionToolStripMenuItem";
            this.positionToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.positionToolStripMenuItem.Text = "&Position";
            // 
            // ceilingToolStripMenuItem
            // 
            this.ceilingToolStripMenuItem.Name = "ceilingToolStripMenuItem";
            this.ceilingToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.ceilingToolStripMenuItem.Text = "&Ceiling";
            this.ceilingToolStripMenuItem.Click += new System.EventHandler(this.PositionToolStripMenuItem_Click);
            // 
            // groundToolStripMenuItem
            // 
            this.groundToolStripMenuItem.Name = "groundToolStripMenuItem";
            this.groundToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.groundToolStripMenuItem.Text = "&Ground";
            this.groundToolStripMenuItem.Click += new System.EventHandler(this.PositionToolStripMenuItem_Click);
            // 
            // wallToolStripMenuItem
            // 
            this.wallToolStripMenuItem.Name = "wallToolStripMenuItem";
            this.wallToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.wallToolStripMenuItem.Text = "&Wall";
            this.wallToolStripMenuItem.Click += new System.EventHandler(this.PositionToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.overviewToolStripMenuItem,
            this.singlePanoramaToolStripMenuItem,
            this.doublePanoramaToolStripMenuItem,
            this.quadViewToolStripMenuItem,
            this.singleRectangleToolStripMenuItem,
            this.overview3RectanglesToolStripMenuItem,
            this.singlePanorama2RectangleToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.viewToolStripMenuItem.Text = "&View";
            // 
            // overviewToolStripMenuItem
            // 
            this.overviewToolStripMenuItem.Name = "overviewToolStripMenuItem";
            this.overviewToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.overviewToolStripMenuItem.Text = "&Overview";
            this.overviewToolStripMenuItem.Click += new System.EventHandler(this.ViewToolStripMenuItem_Click);
            // 
            // singlePanoramaToolStripMenuItem
            // 
            this.singlePanoramaToolStripMenuItem.Name = "singlePanoramaToolStripMenuItem";
            this.singlePanoramaToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.singlePanoramaToolStripMenuItem.Text = "&Single Panorama";
            this.singlePanoramaToolStripMenuItem.Click += new System.EventHandler(this.ViewToolStripMenuItem_Click);
            // 
            // doublePanoramaToolStripMenuItem
            // 
            this.doublePanoramaToolStripMenuItem.Name = "doublePanoramaToolStripMenuItem";
            this.doublePanoramaToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.doublePanoramaToolStripMenuItem.Text = "&Double Panorama";
            this.doublePanoramaToolStripMenuItem.Click += new System.EventHandler(this.ViewToolStripMenuItem_Click);
            // 
            // quadViewToolStripMenuItem
            // 
            this.quadViewToolStripMenuItem.Name = "quadViewToolStripMenuItem";
            this.quadViewToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.quadViewToolStripMenuItem.Text = "&Quad View";
            this.quadViewToolStripMenuItem.Click += new System.EventHandler(this.ViewToolStripMenuItem_Click);
            // 
            // singleRectangleToolStripMenuItem
            // 
            this.singleRectangleToolStripMenuItem.Name = "singleRectangleToolStripMenuItem";
            this.singleRectangleToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.singleRectangleToolStripMenuItem.Text = "Single &Rectangle";
            this.singleRectangleToolStripMenuItem.Click += new System.EventHandler(this.ViewToolStripMenuItem_Click);
            // 
            // overview3RectanglesToolStripMenuItem
            // 
            this.overview3RectanglesToolStripMenuItem.Name = "overview3RectanglesToolStripMenuItem";
            this.overview3RectanglesToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.overview3RectanglesToolStripMenuItem.Text = "Overview + &3 Rectangles";
            this.overview3RectanglesToolStripMenuItem.Click += new System.EventHandler(this.ViewToolStripMenuItem_Click);
            // 
            // singlePanorama2RectangleToolStripMenuItem
            // 
            this.singlePanorama2RectangleToolStripMenuItem.Name = "singlePanorama2RectangleToolStripMenuItem";
            this.singlePanorama2RectangleToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.singlePanorama2RectangleToolStripMenuItem.Text = "Single Panorama + &2 Rectangle";
            this.singlePanorama2RectangleToolStripMenuItem.Click += new System.EventHandler(this.ViewToolStripMenuItem_Click);
            // 
            // cameraModelToolStripMenuItem
            // 
            this.cameraModelToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sNF7010ToolStripMenuItem,
            this.sNF8010ToolStripMenuItem});
            this.cameraModelToolStripMenuItem.Name = "cameraModelToolStripMenuItem";
            this.cameraModelToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.cameraModelToolStripMenuItem.Text = "&Camera Model";
            // 
            // sNF7010ToolStripMenuItem
            // 
            this.sNF7010ToolStripMenuItem.Name = "sNF7010ToolStripMenuItem";
            this.sNF7010ToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.sNF7010ToolStripMenuItem.Text = "SNF-&7010";
            this.sNF7010ToolStripMenuItem.Click += new System.EventHandler(this.CameraModelToolStripMenuItem_Click);
            // 
            // sNF8010ToolStripMenuItem
            // 
            this.sNF8010ToolStripMenuItem.Name = "sNF8010ToolStripMenuItem";
            this.sNF8010ToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.sNF8010ToolStripMenuItem.Text = "SNF-&8010";
            this.sNF8010ToolStripMenuItem.Click += new System.EventHandler(this.CameraModelToolStripMenuItem_Click);
            // 
            // setCameraToolStripMenuItem
            // 
            this.setCameraToolStripMenuItem.Name = "setCameraToolStripMenuItem";
            this.setCameraToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.setCameraToolStripMenuItem.Text = "&Select Camera";
            this.setCameraToolStripMenuItem.Click += new System.EventHandler(this.SelectCameraToolStripMenuItem_Click);
            // 
            // setAsDefaultPositionToolStripMenuItem
            // 
            this.setAsDefaultPositionToolStripMenuItem.Name = "setAsDefaultPositionToolStripMenuItem";
            this.setAsDefaultPositionToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.setAsDefaultPositionToolStripMenuItem.Text = "Set as &Default Position";
            this.setAsDefaultPositionToolStripMenuItem.Click += new System.EventHandler(this.setAsDefaultPositionToolStripMenuItem_Click);
            // 
            // FishEyeViewItemUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "FishEyeViewItemUserControl";
            this.Size = new System.Drawing.Size(614, 499);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem positionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ceilingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groundToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem wallToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem overviewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem singlePanoramaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem doublePanoramaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem quadViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem singleRectangleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem overview3RectanglesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem singlePanorama2RectangleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setCameraToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cameraModelToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sNF7010ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sNF8010ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setAsDefaultPositionToolStripMenuItem;
    }
}

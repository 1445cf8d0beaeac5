namespace JALTAVIK {
    partial class ToolPanel {
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.Button backButton;
        private System.Windows.Forms.Button forwardButton;
        private System.Windows.Forms.Button animForward;
        private System.Windows.Forms.Button animBackward;
        private System.Windows.Forms.Button animStop;
        private System.Windows.Forms.Label[] utmLabels;
        private System.Windows.Forms.TextBox[] utmBoxes;
        private System.Windows.Forms.Panel controlPanel;
        private System.Windows.Forms.PictureBox infoBox;
        private System.Windows.Forms.TrackBar animSpeed;
        private System.Windows.Forms.Button loadNewData;
    }
}

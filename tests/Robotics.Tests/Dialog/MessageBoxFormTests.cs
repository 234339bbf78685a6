using System.Drawing;
using ProgressBarApp;
using Xunit;

namespace Robotics.Tests
{
    public class MessageBoxFormTests
    {
        [Fact]
        public void ShowsCallersTextAndOkCloses()
        {
            var form = new MessageBoxForm();
            // Snag_Caption and MessageBoxCaption hold one value, as do MessageBoxText and
            // Snag_Text, and MessageBoxGradientEnd and Gradient_End. A value set through one name
            // reads back through the other.
            form.Snag_Caption = "Motor";
            form.MessageBoxText = "Overcurrent on axis 2";
            form.MessageBoxGradientEnd = Color.Navy;
            Assert.Equal("Motor", form.MessageBoxCaption);
            Assert.Equal("Overcurrent on axis 2", form.Snag_Text);
            Assert.Equal(Color.Navy, form.Gradient_End);

            form.Show();
            Assert.True(form.Visible);
            // The OK button is found by position: the third child of the first control. Reordering
            // the layout breaks this cast.
            var ok = (System.Windows.Forms.Button)form.Controls[0].Controls[2];
            ok.PerformClick();
            // Closing a form shown with Show disposes it.
            Assert.True(form.IsDisposed);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PanelPaintsGradientFromBeginToEnd(bool bell)
        {
            var panel = new MessageBoxForm.GradientPanel { Size = new Size(100, 20) };
            panel.SetGradientBegin(Color.White);
            panel.SetGradientEnd(Color.Blue);
            panel.SetUseBellShape(bell);
            using (var bitmap = new Bitmap(100, 20))
            {
                panel.DrawToBitmap(bitmap, new Rectangle(0, 0, 100, 20));
                // With the bell shape the end colour peaks inside the panel, so that case is
                // sampled at x 70 rather than at the right edge.
                Color left = bitmap.GetPixel(0, 10), right = bitmap.GetPixel(bell ? 70 : 99, 10);
                Assert.True(left.R > 200 && left.B > 200, "left edge is the begin colour: " + left);
                Assert.True(right.R < 80 && right.B > 200, "the end colour's peak is blue: " + right);
            }

            // A zero-size panel must paint without throwing. Reaching the end of the test is the
            // check.
            panel.Size = new Size(0, 0);
            using (var bitmap = new Bitmap(1, 1))
                panel.DrawToBitmap(bitmap, new Rectangle(0, 0, 1, 1));
        }
    }
}

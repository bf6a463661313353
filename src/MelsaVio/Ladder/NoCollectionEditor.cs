using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace MelsaVio.Ladder
{
    /// <summary>
    /// A collection editor that closes its form as soon as it loads
    /// </summary>
    public class NoCollectionEditor : CollectionEditor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NoCollectionEditor"/> class.
        /// </summary>
        public NoCollectionEditor() : base(typeof(object))
        {
            
        }

        /// <summary>
        /// Creates the collection form.
        /// </summary>
        protected override CollectionForm CreateCollectionForm()
        {
            // Any pending edit is dropped before the form is built, so the collection stays
            // unchanged.
            CancelChanges();
            CollectionForm form = base.CreateCollectionForm();
            form.BackColor = Color.Lime;
            form.TransparencyKey = Color.Lime;
            form.FormBorderStyle = FormBorderStyle.None;

            // Closing here runs once the form has loaded.
            form.Load += delegate(object? sender, System.EventArgs e)
                {
                    form.Close();
                };

            return form;
        }

        /// <summary>
        /// Cancels the changes.
        /// </summary>
        protected override void CancelChanges()
        {
            base.CancelChanges();
        }
    }
}

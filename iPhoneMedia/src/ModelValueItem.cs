/*
 * Tracks one property's current value alongside a committed original: AcceptChange copies current
 * into original and RejectChanges copies original back, so edits to Current stay provisional until
 * one of them is called.
 */
namespace iPhoneMedia
{
    public class ModelValueItem
    {
        private object current;
        private string key;
        private ModelBase model;
        private object original;

        public ModelValueItem(ModelBase model, string propertyName)
        {
            key = propertyName;
            this.model = model;
        }

        internal void AcceptChange()
        {
            original = current;
        }

        /// <summary>
        /// Before any AcceptChange, original is null, so rejecting resets Current to null.
        /// </summary>
        internal void RejectChanges()
        {
            current = original;
        }

        public object Current
        {
            get
            {
                return current;
            }
            set
            {
                current = value;
            }
        }

        public object Original
        {
            get
            {
                return original;
            }
        }

        public string PropertyName
        {
            get
            {
                return key;
            }
        }
    }
}

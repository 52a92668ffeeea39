using System;

namespace DBShardTools.Core {
    /// <summary>
    /// The item
    /// </summary>
    public class Item {
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text { get; set; }
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public Object Value { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Item"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="value">The value.</param>
        public Item(string text, Object value) {
            // Value is kept as any object with no type check, so whoever reads it back must cast
            // it to the type that was stored.
            Text = text;
            Value = value;
        }
    }
}

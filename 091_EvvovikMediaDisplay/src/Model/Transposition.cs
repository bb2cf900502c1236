namespace Evvovik.MediaDisplay.Model
{
    ///<summary>
    /// Transposition represents a permissible swap of frames between two layout placeholders.
    ///</summary>
    internal sealed class Transposition
    {
        /// <summary>
        /// Nothing checks that the two indexes differ or fall within the layout's range; the caller
        /// must ensure both name valid slots.
        /// </summary>
        private readonly int left;
        private readonly int right;

        ///<summary>
        /// Initializes a new instance of the <see cref="Evvovik.MediaDisplay.Model.Transposition"/> class.
        ///</summary>
        ///<param name="left">Index of left frame in transposition.</param>
        ///<param name="right">Index of right frame in transposition.</param>
        public Transposition(int left, int right)
        {
            // Left and right are kept as given, so a swap of 2 and 5 and a swap of 5 and 2 are
            // distinct objects with no equality override.
            this.left = left;
            this.right = right;
        }

        ///<summary>
        /// Gets the left index of the frame.
        ///</summary>
        ///<value>Index of left frame in transposition.</value>
        public int Left
        {
            get { return this.left; }
        }

        ///<summary>
        /// Gets the right index of the frame.
        ///</summary>
        ///<value>Index of right frame in transposition.</value>
        public int Right
        {
            get { return this.right; }
        }
    }
}

/*
 * Position and size of a web view in integers; toString renders x=10, y=20, width=300, height=200
 * as ViewRect[(10,20) (300x200)].
 */
using System;

namespace nativewebviewlibrary
{
    public class ViewRect
    {
        public int x;
        public int y;
        public int width;
        public int height;

        public String toString()
        {
            return string.Format( "ViewRect[({0},{1}) ({2}x{3})]", new object[] { this.x, this.y, this.width, this.height } );
        }
    }
}

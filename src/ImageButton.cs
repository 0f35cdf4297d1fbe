/*
 * Button subclass that only adds a string property, ImgPath, backed by a private field.
 */
using System.Windows.Controls;

namespace Chatting_Room
{
    class ImageButton : Button
    {
        private string m_imagepath;
        public string ImgPath
        {
            get { return m_imagepath; }
            set { m_imagepath = value; }
        }
    }
}

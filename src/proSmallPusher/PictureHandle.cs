/*
 * Copies the pixels of one of Com's two render textures into a Texture2D, writes them to the
 * persistent data path, and returns the texture. SetCom must be called first. The saved names,
 * House{index}.jpg and Win.jpg, are the ones MainMono reads back, so these captures are what
 * ReadPictrue and ReadWinPictrue later load. The bytes are PNG-encoded and written under a .jpg
 * name.
 */
using UnityEngine;

namespace proSmallPusher
{
    public class PictureHandle
    {
        MainMono Com;

        public Texture2D SavePictrue(int index)
        {
         
            return __SavePictrue(index);

        }

        public Texture2D SaveWinPictrue()
        {
           
            return __SaveWinPictrue();

        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }
        public void SetCom(MainMono com)
        {
            Com = com;
        }

        Texture2D __SavePictrue(int index)
        {
            RenderTexture renderTexture = Com.m_renGet;
            // ReadPixels reads from the active render texture, so this one is made active first;
            // it is still active when the method returns.
            RenderTexture.active = renderTexture;
            // RGB24 with no mipmaps, so the saved picture has no alpha channel.
            Texture2D tex = new Texture2D(renderTexture.width, renderTexture.height,TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            tex.Apply();
            byte[] bytes = tex.EncodeToPNG();
            string url = Application.persistentDataPath + "/" + "House" + index + ".jpg";
            // WriteAllBytes replaces any earlier picture saved for the same index.
            System.IO.File.WriteAllBytes(url, bytes);
            Debug.Log(string.Format("截屏了一张照片: {0}", url));
            return tex;
        }

        Texture2D __SaveWinPictrue()
        {
            RenderTexture renderTexture = Com.m_renWin;
            RenderTexture.active = renderTexture;
            Texture2D tex = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            tex.Apply();
            byte[] bytes = tex.EncodeToPNG();
            // Each win capture replaces the previous Win.jpg.
            string url = Application.persistentDataPath + "/" + "Win" + ".jpg";
            System.IO.File.WriteAllBytes(url, bytes);
            return tex;
        }

        void __RemoveAtAll()
        {
        }
    }

}

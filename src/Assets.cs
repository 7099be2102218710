/*
 * Loads the embedded asset bundle into a shared static field and registers the embedded sound bank
 * with R2API's SoundAPI; Load reads from that bundle, so PopulateAssets must run first.
 */
using R2API;
using UnityEngine;
using System.Reflection;

namespace Zeri
{
    internal class Assets
    {
        public static AssetBundle MainAssetBundle;

        public static T Load<T>(string name) where T : UnityEngine.Object
        {
            return MainAssetBundle.LoadAsset<T>(name);
        }

        public static void PopulateAssets()
        {
            // The bundle is loaded only while the field is empty, so later calls reuse it.
            if (!MainAssetBundle)
            {
                using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Zeri.zeriassets"))
                {
                    MainAssetBundle = AssetBundle.LoadFromStream(assetStream);
                }
            }

            // Unlike the bundle, the sound bank bytes are added on each call.
            using (var bankStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Zeri.Zeri.bnk"))
            {
                byte[] bytes = new byte[bankStream.Length];
                bankStream.Read(bytes, 0, bytes.Length);
                SoundAPI.SoundBanks.Add(bytes);
            }
        }
    }
}

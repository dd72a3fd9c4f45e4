/*
 * Fills twelve observable lists of background music entries, either from JSON cached in user
 * settings or from the online music list service. On a server load it writes all twelve lists back
 * to settings under keys BackgroundMusicDatas1 to BackgroundMusicDatas12, so later runs read the
 * cache. The constructor starts the load and cannot await it. A cache load finishes before the
 * constructor returns. A server load fills the existing collections later, on the UI thread.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ralrinia.Api;
using ralrinia.Models;
using ralrinia.Utils;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

namespace ralrinia.Common
{
    public class BackgroundMusicViewModel : ViewModelBase
    {
        /// <summary>
        /// List n lines up with settings key BackgroundMusicDatasn and with server category index
        /// n-1. For example, list 3 is cached as BackgroundMusicDatas3 and filled from items[2].
        /// </summary>
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas1 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas2 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas3 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas4 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas5 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas6 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas7 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas8 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas9 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas10 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas11 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public ObservableCollection<BackgroundMusicModel> backgroundMusicDatas12 { get; set; } = new ObservableCollection<BackgroundMusicModel>();
        public BackgroundMusicViewModel()
        {
            // The call is async void. Everything before its first await runs here, inside the
            // constructor. Anything after the await runs once the request completes, after the
            // object has already been handed back.
            initBackgroundMusicDatas();
        }

        /// <summary>
        /// Chooses between the two sources with a single check on key 1. The cache path replaces
        /// the collection objects. The server path adds to the objects created by the property
        /// initializers.
        /// </summary>
        private async void initBackgroundMusicDatas()
        {
            string cachedDatas = UserInfo.GetSettingString("BackgroundMusicDatas1");
            // Only key 1 is tested. When it holds any non-empty text, all twelve keys are read as
            // cache and the server is not asked.
            if (cachedDatas != "" && cachedDatas != null) //取缓存
            {
                // Each stored value is cast to JArray, so it has to be a JSON array. An empty
                // array gives an empty collection. Reading key 1 again here gives the same string
                // already held in cachedDatas.
                JArray jsonData1 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas1"));
                // The auto-property is assigned a new collection, and nothing in this class raises
                // a notification for that. The swap happens before the constructor returns, so any
                // binding made afterwards sees the loaded lists.
                backgroundMusicDatas1 = jsonData1.ToObject<ObservableCollection<BackgroundMusicModel>>();
                JArray jsonData2 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas2"));
                backgroundMusicDatas2 = jsonData2.ToObject<ObservableCollection<BackgroundMusicModel>>();
                JArray jsonData3 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas3"));
                backgroundMusicDatas3 = jsonData3.ToObject<ObservableCollection<BackgroundMusicModel>>();
                JArray jsonData4 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas4"));
                backgroundMusicDatas4 = jsonData4.ToObject<ObservableCollection<BackgroundMusicModel>>();
                JArray jsonData5 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas5"));
                backgroundMusicDatas5 = jsonData5.ToObject<ObservableCollection<BackgroundMusicModel>>();
                JArray jsonData6 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas6"));
                backgroundMusicDatas6 = jsonData6.ToObject<ObservableCollection<BackgroundMusicModel>>();
                JArray jsonData7 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas7"));
                backgroundMusicDatas7 = jsonData7.ToObject<ObservableCollection<BackgroundMusicModel>>();
                JArray jsonData8 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas8"));
                backgroundMusicDatas8 = jsonData8.ToObject<ObservableCollection<BackgroundMusicModel>>();
                JArray jsonData9 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas9"));
                backgroundMusicDatas9 = jsonData9.ToObject<ObservableCollection<BackgroundMusicModel>>();
                JArray jsonData10 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas10"));
                backgroundMusicDatas10 = jsonData10.ToObject<ObservableCollection<BackgroundMusicModel>>();
                JArray jsonData11 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas11"));
                backgroundMusicDatas11 = jsonData11.ToObject<ObservableCollection<BackgroundMusicModel>>();
                JArray jsonData12 = (JArray)JsonConvert.DeserializeObject(UserInfo.GetSettingString("BackgroundMusicDatas12"));
                backgroundMusicDatas12 = jsonData12.ToObject<ObservableCollection<BackgroundMusicModel>>();
            }
            else //查服务器并缓存
            {
                // By the time this await resumes, the constructor has already returned, so the
                // twelve collections are still empty until the block below runs.
                JObject responseData = await RequestApi.queryOnlineMusicList(null);
                // The work hops to a pool thread, which then blocks in Dispatcher.Invoke while the
                // UI thread fills the lists. All changes to the collections and the settings
                // writes therefore happen on the UI thread, where WPF expects bound collections to
                // change.
                await Task.Run(() =>
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // The response must have an items array with at least twelve entries, each
                        // carrying an item array of objects. Asking for an index past the end of a
                        // JArray throws, so fewer categories stop the load partway.
                        JToken Datas = responseData["items"];

                        // Each category fills one list in order. For example, if items[0].item
                        // holds three objects, backgroundMusicDatas1 gains three models and the UI
                        // is told of each add through CollectionChanged.
                        foreach (JObject item in (JArray)Datas[0]["item"])
                        {
                            // Every item object needs id, name and url keys. A missing key indexes
                            // to null, and calling ToString on it throws.
                            BackgroundMusicModel model = new BackgroundMusicModel(item["id"].ToString(), item["name"].ToString(), item["url"].ToString());
                            backgroundMusicDatas1.Add(model);
                        }
                        // Categories are filled strictly in sequence, so a failure in one category
                        // leaves the earlier lists filled and the later ones empty.
                        foreach (JObject item in (JArray)Datas[1]["item"])
                        {
                            BackgroundMusicModel model = new BackgroundMusicModel(item["id"].ToString(), item["name"].ToString(), item["url"].ToString());
                            backgroundMusicDatas2.Add(model);
                        }
                        foreach (JObject item in (JArray)Datas[2]["item"])
                        {
                            BackgroundMusicModel model = new BackgroundMusicModel(item["id"].ToString(), item["name"].ToString(), item["url"].ToString());
                            backgroundMusicDatas3.Add(model);
                        }
                        foreach (JObject item in (JArray)Datas[3]["item"])
                        {
                            BackgroundMusicModel model = new BackgroundMusicModel(item["id"].ToString(), item["name"].ToString(), item["url"].ToString());
                            backgroundMusicDatas4.Add(model);
                        }
                        foreach (JObject item in (JArray)Datas[4]["item"])
                        {
                            BackgroundMusicModel model = new BackgroundMusicModel(item["id"].ToString(), item["name"].ToString(), item["url"].ToString());
                            backgroundMusicDatas5.Add(model);
                        }
                        foreach (JObject item in (JArray)Datas[5]["item"])
                        {
                            BackgroundMusicModel model = new BackgroundMusicModel(item["id"].ToString(), item["name"].ToString(), item["url"].ToString());
                            backgroundMusicDatas6.Add(model);
                        }
                        foreach (JObject item in (JArray)Datas[6]["item"])
                        {
                            BackgroundMusicModel model = new BackgroundMusicModel(item["id"].ToString(), item["name"].ToString(), item["url"].ToString());
                            backgroundMusicDatas7.Add(model);
                        }
                        foreach (JObject item in (JArray)Datas[7]["item"])
                        {
                            BackgroundMusicModel model = new BackgroundMusicModel(item["id"].ToString(), item["name"].ToString(), item["url"].ToString());
                            backgroundMusicDatas8.Add(model);
                        }
                        foreach (JObject item in (JArray)Datas[8]["item"])
                        {
                            BackgroundMusicModel model = new BackgroundMusicModel(item["id"].ToString(), item["name"].ToString(), item["url"].ToString());
                            backgroundMusicDatas9.Add(model);
                        }
                        foreach (JObject item in (JArray)Datas[9]["item"])
                        {
                            BackgroundMusicModel model = new BackgroundMusicModel(item["id"].ToString(), item["name"].ToString(), item["url"].ToString());
                            backgroundMusicDatas10.Add(model);
                        }
                        foreach (JObject item in (JArray)Datas[10]["item"])
                        {
                            BackgroundMusicModel model = new BackgroundMusicModel(item["id"].ToString(), item["name"].ToString(), item["url"].ToString());
                            backgroundMusicDatas11.Add(model);
                        }
                        foreach (JObject item in (JArray)Datas[11]["item"])
                        {
                            BackgroundMusicModel model = new BackgroundMusicModel(item["id"].ToString(), item["name"].ToString(), item["url"].ToString());
                            backgroundMusicDatas12.Add(model);
                        }

                        // The cache is written only after all twelve lists are filled. Key 1 goes
                        // first, and its presence is what sends the next start down the cache
                        // path.
                        UserInfo.UpdateSettingString("BackgroundMusicDatas1", JsonConvert.SerializeObject(backgroundMusicDatas1));
                        // Each list is serialized with the same Json.NET settings it will later be
                        // read back with through ToObject, so the round trip keeps whatever
                        // BackgroundMusicModel members Json.NET writes and reads.
                        UserInfo.UpdateSettingString("BackgroundMusicDatas2", JsonConvert.SerializeObject(backgroundMusicDatas2));
                        UserInfo.UpdateSettingString("BackgroundMusicDatas3", JsonConvert.SerializeObject(backgroundMusicDatas3));
                        UserInfo.UpdateSettingString("BackgroundMusicDatas4", JsonConvert.SerializeObject(backgroundMusicDatas4));
                        UserInfo.UpdateSettingString("BackgroundMusicDatas5", JsonConvert.SerializeObject(backgroundMusicDatas5));
                        UserInfo.UpdateSettingString("BackgroundMusicDatas6", JsonConvert.SerializeObject(backgroundMusicDatas6));
                        UserInfo.UpdateSettingString("BackgroundMusicDatas7", JsonConvert.SerializeObject(backgroundMusicDatas7));
                        UserInfo.UpdateSettingString("BackgroundMusicDatas8", JsonConvert.SerializeObject(backgroundMusicDatas8));
                        UserInfo.UpdateSettingString("BackgroundMusicDatas9", JsonConvert.SerializeObject(backgroundMusicDatas9));
                        UserInfo.UpdateSettingString("BackgroundMusicDatas10", JsonConvert.SerializeObject(backgroundMusicDatas10));
                        UserInfo.UpdateSettingString("BackgroundMusicDatas11", JsonConvert.SerializeObject(backgroundMusicDatas11));
                        // Once these keys exist, nothing in this class reloads from the server.
                        // New server entries appear only if the cached settings are cleared.
                        UserInfo.UpdateSettingString("BackgroundMusicDatas12", JsonConvert.SerializeObject(backgroundMusicDatas12));
                    }));
                });
            }
        }
    }
}

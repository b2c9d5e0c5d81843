// The Project scene (the project window) and the Loading asset of loading_prefab.unity3d.
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The scene name Project maps to the Project builder below, and the asset name Loading to
        /// LoadingPanel called with null.
        /// </summary>
        static void RegisterProjectWindow()
        {
            Engine.RegisterScene("Project", Project);
            Engine.RegisterAsset("Loading", () => LoadingPanel(null));
        }

        static Button ImageButton(GameObject parent, string name)
        {
            var button = Add<Button>(parent, name);
            Add<Image>(button.gameObject, "Image");
            return button;
        }

        /// <summary>
        /// Builds an object with its own Button, one image child named by image and one Text child
        /// per name, in the order given.
        /// </summary>
        static GameObject Item(GameObject parent, string name, string image, params string[] texts)
        {
            var item = UI(parent, name, typeof(Button));
            Add<Image>(item, image);
            foreach (var text in texts) Add<Text>(item, text);
            return item;
        }

        /// <summary>
        /// Builds the window under a root Canvas; EditProjectUI is added last, after every child it
        /// sits over exists.
        /// </summary>
        static void Project()
        {
            var canvas = UI((Transform)null, "Canvas", typeof(Canvas));
            var window = UI(canvas, "EditProjectUI");

            var select = UI(window, "SelectProjectUI");
            Add<Button>(select, "ARButton");
            Add<Button>(select, "VRButton");

            var newProject = UI(window, "NewProjectUI");
            var newImage = UI(newProject, "Image");
            Add<Text>(newImage, "Text");
            var content = UI(UI(UI(newImage, "Scroll View"), "Viewport"), "Content");
            // The first item is a hidden template; the three examples after it stay visible.
            Item(content, "PrefabObj", "ContentImage", "NameText").SetActive(false);
            Add<Button>(content, "MoreButton");
            var vacancy = Add<Button>(content, "VacancyButton").gameObject;
            // The vacancy button nests BackImage1 inside BackImage, both left active, and carries
            // an OnTrigger.
            Add<Image>(Add<Image>(vacancy, "BackImage").gameObject, "BackImage1");
            vacancy.AddComponent<OnTrigger>();
            foreach (var name in new[] { "ExampleObj1", "ExampleObj2", "ExampleObj3" }) Item(content, name, "ContentImage", "NameText");
            Add<Button>(newProject, "FoundButton");
            Add<Button>(newProject, "ChangeButton");
            Add<InputField>(newProject, "NameInputField");
            Add<InputField>(newProject, "PathInputField");

            var open = UI(UI(UI(UI(window, "OpenProjectUI"), "Scroll View"), "Viewport"), "Content");
            // The open-project template holds an icon, three texts and close and open buttons, and
            // is hidden once filled.
            var openItem = Item(open, "prefabObj", "IconImage", "NameText", "PathText", "TimeText");
            Add<Button>(openItem, "CloseButton");
            Add<Button>(openItem, "OpenButton");
            openItem.SetActive(false);

            AssetStore(window);

            var edit = UI(window, "EditUI");
            foreach (var name in new[] { "NewProjectButton", "OpenProjectButton", "AssetStoreButton", "CommunityButton" }) ImageButton(edit, name);
            var profiles = ImageButton(edit, "ProfilesButton").gameObject;
            Add<Text>(profiles, "NameText");
            // transform.Find reaches the Image child that ImageButton made, so AvatarImage sits
            // inside it, hidden.
            Add<Image>(profiles.transform.Find("Image").gameObject, "AvatarImage").gameObject.SetActive(false);
            Add<Button>(UI(profiles, "LogoutImage"), "LogoutButton");
            // LogoutImage is hidden only after its LogoutButton has been added.
            profiles.transform.Find("LogoutImage").gameObject.SetActive(false);

            window.AddComponent<EditProjectUI>();
        }

        static void AssetStore(GameObject window)
        {
            var store = UI(window, "AssetStoreUI");
            var content = UI(UI(UI(store, "Scroll View"), "Viewport"), "Content");
            // The store item template, hidden once its icon, name and download parts are in place.
            var item = UI(content, "Button");
            Add<RawImage>(item, "IconImage");
            Add<Text>(item, "NameText");
            var download = Add<Button>(item, "DownlondButton").gameObject;
            Add<Image>(download, "DownlondImage");
            Add<Text>(download, "DownlondText");
            item.SetActive(false);

            var address = UI(store, "AddressUI");
            var prefab = UI(UI(address, "AddressImage"), "prefabObj");
            Add<Image>(prefab, "Image");
            Add<Text>(prefab, "NameText");
            var pageGrid = UI(address, "PageGrid");
            var grid = UI(pageGrid, "Grid");
            // AssetStoreUI is added before the page buttons, which are appended to its list
            // afterwards.
            var component = store.AddComponent<AssetStoreUI>();
            // Eight page buttons labelled 0 to 7, all hidden: index 0 is PageButtonObj and stays
            // out of totalPageObjList, so the list holds PageButton1 to PageButton7, seven
            // entries; Text1 follows PageButton2 and Text follows PageButton6 in the grid's child
            // order.
            for (int i = 0; i <= 7; i++)
            {
                var page = Add<Button>(grid, i == 0 ? "PageButtonObj" : "PageButton" + i).gameObject;
                Add<Text>(page, "Text").text = i.ToString();
                page.SetActive(false);
                if (i > 0) component.totalPageObjList.Add(page);
                if (i == 2) Add<Text>(grid, "Text1").gameObject.SetActive(false);
                if (i == 6) Add<Text>(grid, "Text").gameObject.SetActive(false);
            }
            Add<Text>(pageGrid, "Text");
            Add<Button>(pageGrid, "PageUpButton");
            Add<Button>(pageGrid, "PageDownButton");
            // GoToInputField carries the InputField itself and holds GoButton as its child.
            Add<Button>(UI(pageGrid, "GoToInputField", typeof(InputField)), "GoButton");

            // The download progress and complete dialogs are tweened and start hidden, as does the
            // empty LoginTween object.
            var progress = UI(store, "DownloadProgressImage", typeof(DOTweenAnimation));
            Add<Button>(progress, "SizeButton");
            Add<Button>(progress, "CloseButton");
            Add<Scrollbar>(progress, "Scrollbar");
            progress.SetActive(false);
            var complete = UI(store, "DownloadCompleteImage", typeof(DOTweenAnimation));
            Add<Button>(complete, "ConfirmButton");
            Add<Toggle>(complete, "IfToggle");
            Add<Button>(complete, "CloseButton");
            complete.SetActive(false);
            UI(store, "LoginTween").SetActive(false);
        }
    }
}

using MoreMountains.Feedbacks;
using TMPro;
using Unity.AI.Navigation;
using Unity.Cinemachine;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using static SceneFile;

public static class SampleScene
{
    private const int ObstacleLayer = 8;

    public static void Build(bool withLobbyMenu)
    {
        // Prefabs.
        GameObject player = Make("Player", null, default, true);
        player.AddComponent<NetworkObject>();
        Transform camera = Make("Camera", player.transform, new Vector3(0f, 1.6f, 0f)).transform;
        Add<PlayerController>(player, "_cameraRoot", camera);
        Add<PlayerInteractor>(player, "_camera", camera, "_holdPoint", Make("HoldPoint", camera, new Vector3(0.3f, -0.3f, 0.6f)).transform);

        ProductItem toy = Item<ProductItem>("Toy", "Игрушка", default, true, "_basePrice", 7.5f, "_wholesalePrice", 5f);
        ProductItem fish = Item<FishItem>("Fish", "Рыбка", default, true, "_sizeTags", ProductTag.Fish, "_basePrice", 20f, "_wholesalePrice", 15f);
        ProductItem food = Item<FishFood>("FishFood", "Корм для рыб", default, true);
        BoxItem box = Item<BoxItem>("Box", "Коробка", default, true);
        MoneyItem money = Item<MoneyItem>("Money", "Деньги", default, true);
        DisplayShelf shelfPrefab = Shelf("Shelf", default, true);

        GameObject customer = Make("Customer", null, default, true);
        customer.AddComponent<NetworkObject>();
        Add<Customer>(customer, "_handPoint", Make("Hand", customer.transform, new Vector3(0.3f, 1f, 0.3f)).transform);

        // UI.
        Transform canvas = Make("Canvas").transform;
        GameObject ui = canvas.gameObject;
        MainMenuUI mainMenuUI = null;
        if (withLobbyMenu)
        {
            Transform lobby = Make("LobbyMenu", canvas).transform;
            mainMenuUI = Add<MainMenuUI>(ui, "_uiContainer", lobby.gameObject,
                "_hostButton", Button("HostButton", lobby, "Создать игру"), "_joinButton", Button("JoinButton", lobby, "Присоединиться"));
        }

        TMP_Text prompt = Text<TextMeshProUGUI>("Prompt", canvas);
        GameObject throwBar = Make("ThrowBar", canvas);
        Add<InteractionUI>(ui, "_promptText", prompt, "_promptContainer", prompt.gameObject,
            "_secondActionText", Text<TextMeshProUGUI>("SecondAction", canvas), "_throwProgressContainer", throwBar,
            "_throwProgressBar", throwBar.AddComponent<Image>());
        Add<EconomyUI>(ui, "_balanceText", Text<TextMeshProUGUI>("Balance", canvas));
        Add<DayTimeUI>(ui, "_timeText", Text<TextMeshProUGUI>("Time", canvas), "_dayText", Text<TextMeshProUGUI>("Day", canvas));

        Transform debugMenu = Make("DebugMenu", canvas).transform;
        Add<DebugMenuUI>(ui, "_container", debugMenu.gameObject, "_skipHourButton", Button("SkipHourButton", debugMenu, "Пропустить час"),
            "_makeHungryButton", Button("MakeHungryButton", debugMenu, "Проголодать рыбок"), "_closeButton", Button("CloseDebugButton", debugMenu, "Закрыть"));

        GameObject fishEntry = Make("FishEntry", null, default, true);
        Add<FishEntryUI>(fishEntry, "_nameText", Text<TextMeshProUGUI>("FishName", fishEntry.transform), "_takeButton", Button("TakeFishButton", fishEntry.transform, "Забрать"));
        Transform aquariumView = Make("AquariumView", canvas).transform;
        Add<AquariumViewUI>(ui, "_container", aquariumView.gameObject, "_fishListParent", Make("FishList", aquariumView).transform,
            "_fishEntryPrefab", fishEntry.GetComponent<FishEntryUI>(), "_closeButton", Button("CloseAquariumButton", aquariumView, "Закрыть"));

        Transform pricing = Make("PricingPanel", canvas).transform;
        Add<ShelfPricingUI>(ui, "_container", pricing.gameObject, "_basePriceText", Text<TextMeshProUGUI>("BasePrice", pricing),
            "_wholesalePriceText", Text<TextMeshProUGUI>("WholesalePrice", pricing), "_priceInput", Make("PriceInput", pricing).AddComponent<TMP_InputField>(),
            "_confirmButton", Button("ConfirmPriceButton", pricing, "Установить"), "_cancelButton", Button("CancelPriceButton", pricing, "Отмена"));

        // The store.
        NetworkManager networkManager = Make("NetworkManager").AddComponent<NetworkManager>();
        networkManager.NetworkConfig.PlayerPrefab = player;
        GameObject systems = Make("Systems");
        systems.AddComponent<NetworkObject>();
        StoreEconomy economy = systems.AddComponent<StoreEconomy>();
        DayTimeManager dayTime = systems.AddComponent<DayTimeManager>();
        NavMeshManager navMesh = Add<NavMeshManager>(systems, "_surface", systems.AddComponent<NavMeshSurface>());

        GameObject cat = Interactable("Cat", new Vector3(-2f, 0.3f, 1f), new Vector3(0.6f, 0.6f, 0.6f));
        Add<Cat>(cat, "_petAnimation", "Pet", "_animator", cat.AddComponent<Animator>(), "_petFeedback", cat.AddComponent<MMF_Player>());
        Item<MoneyItem>("Bill", "Деньги", new Vector3(0f, 0.05f, 2f));
        Item<BlueprintItem>("Blueprint", "Чертеж", new Vector3(2f, 0.05f, 1f), false,
            "_furniturePrefab", shelfPrefab.GetComponent<NetworkObject>(), "_obstacleLayer", (LayerMask)(1 << ObstacleLayer));
        GameObject obstacle = Make("Obstacle", null, new Vector3(3f, 0.5f, -3f));
        obstacle.layer = ObstacleLayer;
        obstacle.AddComponent<BoxCollider>();

        ShopCatalogSO catalog = ScriptableObject.CreateInstance<ShopCatalogSO>();
        Set(catalog, "_sections", new System.Collections.Generic.List<ShopCatalogSO.Section>
        {
            new ShopCatalogSO.Section { Name = "Товары", Products = { Product("Игрушки", 20f, toy, 4) } },
            new ShopCatalogSO.Section { Name = "Аквариум", Products = { Product("Рыбка", 15f, fish, 1), Product("Корм для рыб", 5f, food, 1) } }
        });

        GameObject computer = Interactable("Computer", new Vector3(0f, 1f, 5f), new Vector3(1f, 1f, 0.5f));
        Transform screen = Make("TerminalScreen", computer.transform).transform;
        screen.gameObject.SetActive(false);
        Transform desktop = Make("Desktop", screen).transform;
        Transform browser = Make("ShopBrowser", screen).transform;
        Add<ComputerTerminal>(computer, "_boxPrefab", box, "_catalog", catalog, "_uiCanvas", screen.gameObject,
            "_standPoint", Make("StandPoint", computer.transform, new Vector3(0f, -1f, -0.8f)).transform,
            "_deliveryPoint", Make("DeliveryPoint", computer.transform, new Vector3(1.5f, -0.8f, -0.8f)).transform,
            "_terminalCamera", Make("TerminalCamera", computer.transform).AddComponent<CinemachineCamera>(),
            "_desktopPanel", Add<TerminalDesktopPanel>(desktop.gameObject, "_shopButton", Button("ShopButton", desktop, "Магазин"), "_exitButton", Button("ExitButton", desktop, "Выйти")),
            "_shopBrowserPanel", Add<TerminalShopBrowserPanel>(browser.gameObject, "_rowParent", Make("Rows", browser).transform,
                "_rowPrefab", Button("ProductRow", null, "", true), "_cartText", Text<TextMeshProUGUI>("Cart", browser),
                "_buyButton", Button("BuyButton", browser, "Купить"), "_backButton", Button("BackButton", browser, "Назад")));

        DisplayShelf zoneShelf = Shelf("Shelf1", new Vector3(-4f, 0f, 4f), false);
        Shelf("Shelf2", new Vector3(4f, 0f, 4f), false).transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        zoneShelf.transform.rotation = Quaternion.Euler(0f, -90f, 0f);

        GameObject aquarium = Interactable("Aquarium", new Vector3(0f, 0.75f, -4f), new Vector3(1.5f, 1f, 0.8f));
        Add<Aquarium>(aquarium, "_swimArea", aquarium.GetComponent<BoxCollider>(),
            "_aquariumCamera", Make("AquariumCamera", aquarium.transform).AddComponent<CinemachineCamera>());

        GameObject counter = Make("Counter", null, new Vector3(-4f, 0.5f, -2f));
        counter.AddComponent<NetworkObject>();
        Add<BoxCollider>(counter, "size", new Vector3(2f, 1f, 0.6f));
        CheckoutCounter checkout = Add<CheckoutCounter>(counter, "_moneyPrefab", money,
            "_customerPoint", Make("CustomerPoint", counter.transform, new Vector3(0f, -0.5f, -1f)).transform,
            "_productPoint", Make("ProductPoint", counter.transform, new Vector3(-0.5f, 0.65f, 0f)).transform,
            "_moneyPoint", Make("MoneyPoint", counter.transform, new Vector3(0.3f, 0.65f, 0f)).transform);
        MoneyItem change = Item<MoneyItem>("ChangeBill", "Деньги", new Vector3(-3.2f, 1.15f, -2f));
        change.IsChangeMoney.Value = true;
        change.DynamicNominal.Value = 5f;

        GameObject zone = Make("NPCZone", null, new Vector3(-4f, 0f, 3f));
        Add<NPCZoneVisualizer>(zone, "_linkedShelves", new[] { zoneShelf }, "_linkedAquariums", new Aquarium[0],
            "_zoneObject", Text<TextMeshPro>("ZoneMarker", zone.transform, "Зона покупателей").gameObject);
        GameObject spawner = Make("CustomerSpawner");
        spawner.AddComponent<NetworkObject>();
        Add<CustomerSpawner>(spawner, "_customerPrefab", customer.GetComponent<Customer>(), "_zones", new[] { zone.GetComponent<NPCZoneVisualizer>() },
            "_spawnPoint", Make("SpawnPoint", spawner.transform, new Vector3(-8f, 0f, 0f)).transform);

        Add<GameLifetimeScope>(Make("GameLifetimeScope"), "_networkManager", networkManager, "_storeEconomy", economy, "_dayTimeManager", dayTime,
            "_checkoutCounter", checkout, "_navMeshManager", navMesh, "_shelfPricingUI", ui.GetComponent<ShelfPricingUI>(),
            "_aquariumViewUI", ui.GetComponent<AquariumViewUI>(), "_mainMenuUI", mainMenuUI, "_interactionUI", ui.GetComponent<InteractionUI>(),
            "_economyUI", ui.GetComponent<EconomyUI>(), "_dayTimeUI", ui.GetComponent<DayTimeUI>(), "_debugMenuUI", ui.GetComponent<DebugMenuUI>());
    }

    private static ProductDefinitionSO Product(string name, float pricePerBox, ProductItem prefab, int boxQuantity)
    {
        ProductDefinitionSO product = ScriptableObject.CreateInstance<ProductDefinitionSO>();
        Set(product, "_productName", name);
        Set(product, "_pricePerBox", pricePerBox);
        Set(product, "_productPrefab", prefab);
        Set(product, "_boxQuantity", boxQuantity);
        return product;
    }

    private static DisplayShelf Shelf(string name, Vector3 position, bool asset)
    {
        GameObject shelf = Interactable(name, position, new Vector3(1.5f, 1.6f, 0.5f), null, asset);
        Set(shelf.GetComponent<BoxCollider>(), "center", new Vector3(0f, 0.8f, 0f));
        var spots = new Transform[4];
        for (int i = 0; i < spots.Length; i++)
        {
            spots[i] = Make($"Spot{i}", shelf.transform, new Vector3(-0.55f + 0.37f * i, 0.9f, -0.4f)).transform;
        }

        return Add<DisplayShelf>(shelf, "_itemSpots", spots, "_priceText", Text<TextMeshPro>($"{name}Price", shelf.transform, "", new Vector3(0f, 0.5f, -0.3f)));
    }
}

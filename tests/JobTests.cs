/*
 * Drives the game end to end through GameHost, whose Run takes one text command (walk, face,
 * press, hold, click, type, wait) and returns text that the tests search; other assertions look up
 * scene objects by type and name. The helpers build on each other: Hosted starts an already-hosted
 * session, Buy runs a whole shop visit at the Computer, and Stocked and FishInTank use both to
 * reach a stocked shelf or a fish in the aquarium. Tests read shared statics such as
 * NetworkManager.Singleton and search every loaded object, and test parallelization is switched
 * off for the assembly.
 */
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job, driving the game through the host's commands, then the rules they rest on.
public class JobTests
{
    /// <summary>
    /// Runs the commands in order and joins their returned text with nothing added, so an assertion
    /// can match anything produced during the whole sequence.
    /// </summary>
    static string Do(GameHost game, params string[] commands) => string.Concat(commands.Select(game.Run));
    /// <summary>
    /// Matches by GameObject name and gives null when no component of that type has the name; when
    /// several match, the first found is used.
    /// </summary>
    static T Find<T>(string name) where T : Component => Object.FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault(c => c.name == name);
    static T[] All<T>() where T : Object => Object.FindObjectsByType<T>(FindObjectsSortMode.None);
    /// <summary>
    /// Null when the local client has no player object, as after joining without a server in the
    /// lobby test.
    /// </summary>
    static PlayerInteractor Player => NetworkManager.Singleton.LocalClient.PlayerObject?.GetComponent<PlayerInteractor>();

    /// <summary>
    /// Uses noMenu and then a zero-length wait; the lobby test finds a player and a $100.00 balance
    /// after exactly this step.
    /// </summary>
    static GameHost Hosted()
    {
        var game = new GameHost(noMenu: true);
        game.Run("wait 0");
        return game;
    }

    /// <summary>
    /// One visit to the Computer: open the shop, click each given row, buy, then back out. With no
    /// rows it still clicks BuyButton, which the computer test shows leaves the balance unchanged.
    /// </summary>
    static string Buy(GameHost game, params string[] rows) =>
        Do(game, "walk Computer", "face Computer", "press e", "click ShopButton") + Do(game, rows.Select(r => "click " + r).ToArray())
        + Do(game, "click BuyButton", "click BackButton", "click ExitButton");

    static GameHost Stocked(out string log)
    {
        GameHost game = Hosted();
        // Buys Product0, a Box(Clone) that the computer test counts at four items, carries it to
        // Shelf1 and presses E there five times; the shelf test then finds four products shelved.
        log = Buy(game, "Product0") + Do(game, "face Box(Clone)", "press e", "walk Shelf1", "face Shelf1", "press e", "press e", "press e", "press e", "press e", "press mouse0");
        return game;
    }

    static GameHost FishInTank(out FishItem fish)
    {
        GameHost game = Hosted();
        Buy(game, "Product1", "Product2");
        fish = All<FishItem>().Single();
        // Picks the fish up, and one E press at the Aquarium releases it there, where the aquarium
        // test finds it inside the tank's bounds.
        Do(game, "face Fish(Clone)", "press e", "walk Aquarium", "face Aquarium", "press e");
        return game;
    }

    [Fact]
    public void StartGame_FadesForTwoSecondsThenLoadsTheGameScene_Once()
    {
        var game = new GameHost();
        // The second click reports the button missing, so the first click already removed it and
        // the load can be started only once.
        Assert.Contains("No button StartGameButton", Do(game, "click StartGameButton", "click StartGameButton"));
        // At 1.5 s the fade is still running; one more second makes 2.5 s, past the two-second
        // fade, and the lobby's HostButton shows.
        Assert.DoesNotContain("HostButton", Do(game, "wait 1.5"));
        Assert.Contains("HostButton", Do(game, "wait 1"));
    }

    [Fact]
    public void SocialButton_OpensItsUrl_UnlessEmpty()
    {
        var game = new GameHost();
        Assert.Contains("Open URL: https://example.com/petshop", Do(game, "click SocialButton"));
        // Empties the serialized URL on the scene's Canvas to check the empty case.
        SceneFile.Set(Find<MainMenuSceneUI>("Canvas"), "_socialUrl", "");
        Assert.DoesNotContain("Open URL", Do(game, "click SocialButton"));
    }

    [Fact]
    public void Music_PlaysShuffledRounds_NeverRepeatsATrack_AndOutlivesTheMenu()
    {
        var game = new GameHost();
        string[] played = Do(game, "wait 200").Split('\n').Where(l => l.StartsWith("Sound (Music)")).ToArray();
        Assert.Equal(10, played.Length);
        for (int i = 0; i + 1 < played.Length; i++) Assert.NotEqual(played[i], played[i + 1]);
        // 200 s of music yield ten track starts. No track follows itself, and each of the first
        // three groups of three holds three different tracks.
        for (int round = 0; round < 3; round++) Assert.Equal(3, played.Skip(round * 3).Take(3).Distinct().Count());

        Do(game, "click StartGameButton", "wait 3");
        // After MainMenu is loaded again, only the existing Instance remains and it keeps playing.
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        Assert.Single(All<MusicPlayer>(), m => m == MusicPlayer.Instance);
        Assert.Contains("Sound (Music)", Do(game, "wait 20"));
        Assert.Single(All<MusicPlayer>());
    }

    [Fact]
    public void Lobby_HostSpawnsThePlayer_JoinStartsAClient_NoMenuHostsAtOnce()
    {
        var game = new GameHost();
        Do(game, "click StartGameButton", "wait 3");
        // Hosting hides the lobby and spawns a local player. Joining starts a client without a
        // server, so no player object appears.
        Assert.DoesNotContain("HostButton", Do(game, "click HostButton"));
        Assert.NotNull(Player);

        game = new GameHost();
        Do(game, "click StartGameButton", "wait 3");
        Assert.DoesNotContain("JoinButton", Do(game, "click JoinButton"));
        Assert.True(NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer);
        Assert.Null(Player);

        Assert.Contains("Balance: $100.00", Do(Hosted(), "wait 0"));
        Assert.NotNull(Player);
    }

    [Fact]
    public void Aim_PromptsAndOutlines_AndLookingAwayClearsBoth()
    {
        GameHost game = Hosted();
        string aimed = Do(game, "face Cat");
        Assert.Contains("Prompt: [E] Погладить котика", aimed);
        Assert.Contains("Outlined: Cat", aimed);
        string away = Do(game, "face Obstacle");
        Assert.DoesNotContain("Prompt", away);
        Assert.DoesNotContain("Outlined", away);
    }

    [Fact]
    public void Bill_IsPickedUp_AndThrownWithTheCharge()
    {
        GameHost game = Hosted();
        Assert.Contains("Prompt: [E] Взять $10.00", Do(game, "face Bill"));
        Do(game, "press e", "wait 0.3");
        MoneyItem bill = Find<MoneyItem>("Bill");
        Assert.Same(Player.HoldPoint, bill.transform.parent);
        // Holding the throw for 0.5 s charges the bar to 5, and the release frees the bill at 6 to
        // 6.5 units per second.
        Assert.Contains("ThrowBar: 5", Do(game, "hold mouse0 0.5"));
        Assert.Null(bill.transform.parent);
        Assert.InRange(bill.GetComponent<Rigidbody>().linearVelocity.magnitude, 6f, 6.5f);
    }

    [Fact]
    public void Cat_IsPetted()
    {
        string log = Do(Hosted(), "face Cat", "press e");
        Assert.Contains("Cat: animation trigger Pet", log);
        Assert.Contains("Feedback: Cat", log);
    }

    [Fact]
    public void Computer_BuysTheCart_DeliversBoxesAndLooseItems_ButNotAnEmptyCartOrPastTheMoney()
    {
        GameHost game = Hosted();
        // From $100.00 the three products cost $40 together. The box holds four items, while the
        // fish and food arrive loose, and the shop leaves UI mode.
        Assert.Contains("Balance: $60.00", Buy(game, "Product0", "Product1", "Product2"));
        Assert.Equal(4, All<BoxItem>().Single().Count);
        Assert.Single(All<FishItem>());
        Assert.Single(All<FishFood>());
        Assert.False(Player.GetComponent<PlayerController>().IsUIMode);

        Assert.Contains("Balance: $60.00", Buy(game));
        // Product0 costs $20 ($80 plus $12.50 gives $92.50 in the customer test), so with $19 the
        // purchase is refused and no second box appears.
        Object.FindFirstObjectByType<StoreEconomy>().Money.Value = 19f;
        Assert.Contains("Balance: $19.00", Buy(game, "Product0"));
        Assert.Single(All<BoxItem>());
    }

    [Fact]
    public void CartEntry_RoundTripsThroughTheSerializer()
    {
        var writer = new FastBufferWriter();
        var entry = new CartPurchaseEntry { SectionIndex = 1, ProductIndex = 2, BoxCount = 3 };
        // Writes the entry into a buffer and reads a fresh one from its bytes; all three fields
        // must survive.
        entry.NetworkSerialize(new BufferSerializer<FastBufferWriter>(writer));
        var read = new CartPurchaseEntry();
        read.NetworkSerialize(new BufferSerializer<FastBufferReader>(new FastBufferReader(writer.ToArray())));
        Assert.Equal((1, 2, 3), (read.SectionIndex, read.ProductIndex, read.BoxCount));
    }

    [Fact]
    public void Shelf_IsStockedFromABox_AndAProductTakenBackLeavesIt()
    {
        GameHost game = Stocked(out string log);
        Assert.Contains("[E] Открыть коробку", log);
        Assert.Contains("[E] Из коробки (4 шт.)", log);
        Assert.Contains("[E] Коробка пуста", log);
        Assert.Equal(4, All<ProductItem>().Count(p => p.IsShelved));
        Do(game, "face Toy(Clone)", "press e");
        // Taking one product back leaves three on the shelf, and the shelf offers to take a
        // product again.
        Assert.Equal(3, All<ProductItem>().Count(p => p.IsShelved));
        Assert.Contains("[E] Положить товар", Do(game, "face Shelf1"));
    }

    [Fact]
    public void Shelf_RefusesFishOtherProductsWrongSizesAFullShelfAndAnEmptyBox()
    {
        Stocked(out _);
        DisplayShelf shelf = Find<DisplayShelf>("Shelf1");
        ShopCatalogSO catalog = Find<ComputerTerminal>("Computer").Catalog;
        ProductItem toy = catalog.Sections[0].Products[0].ProductPrefab;
        // Held items are set straight from catalog prefabs, and each case checks which refusal
        // text the full shelf gives.
        Player.SetHeldItem(catalog.Sections[1].Products[0].ProductPrefab);
        Assert.Equal("Нельзя разместить здесь", shelf.GetInteractionText());
        Player.SetHeldItem(catalog.Sections[1].Products[1].ProductPrefab);
        Assert.Equal("Другой товар", shelf.GetInteractionText());
        Player.SetHeldItem(toy);
        Assert.Equal("Полка заполнена", shelf.GetInteractionText());
        // The toy is still held, and narrowing the accepted sizes turns "full" into "wrong size",
        // so the size check comes before the fullness check.
        SceneFile.Set(shelf, "_acceptedSizes", ProductTag.Medium);
        Assert.Equal("Неподходящий размер", shelf.GetInteractionText());
        Player.SetHeldItem(All<BoxItem>().Single());
        Assert.Equal("Коробка пуста", shelf.GetInteractionText());
    }

    [Fact]
    public void Shelf_IsPriced_OnlyWithANumber()
    {
        GameHost game = Stocked(out _);
        // Pricing shows the $7.50 base price. Non-numeric input keeps the panel open, a number
        // closes it and reprices every product, and Cancel also closes it.
        Assert.Contains("Базовая цена: $7.50", Do(game, "face Shelf1", "press e"));
        Assert.Contains("BasePrice", Do(game, "type PriceInput abc", "click ConfirmPriceButton"));
        Do(game, "type PriceInput 12.5");
        string priced = Do(game, "click ConfirmPriceButton");
        Assert.Contains("Shelf1Price: Игрушка: $12.50", priced);
        Assert.DoesNotContain("BasePrice", priced);
        Assert.All(All<ProductItem>(), p => Assert.Equal(12.5f, p.DynamicPrice.Value));
        Do(game, "press e");
        Assert.DoesNotContain("BasePrice", Do(game, "click CancelPriceButton"));
    }

    [Fact]
    public void Customers_LeaveAnUnpricedZone_PayForAPricedProduct_AndSkipProductsAtTheCheckout()
    {
        GameHost game = Stocked(out _);
        DisplayShelf shelf = Find<DisplayShelf>("Shelf1");
        // Before pricing, the shelf offers no product and a waiting customer leaves.
        Assert.Null(shelf.GetAvailableProduct());
        Assert.Contains("nothing to buy", Do(game, "wait 10"));

        Do(game, "face Shelf1", "press e", "type PriceInput 12.5", "click ConfirmPriceButton", "wait 15", "walk Counter");
        Assert.Contains("Prompt: [E] Забрать оплату: $12.50", Do(game, "face Money(Clone)"));
        // Stocked spent $20 of $100, so $80 plus the $12.50 payment gives $92.50. One of the four
        // products is sold, and none of the three left stays marked at checkout.
        Assert.Contains("Balance: $92.50", Do(game, "press e"));
        Assert.Equal(3, All<ProductItem>().Length);
        Assert.DoesNotContain(All<ProductItem>(), p => p.IsAtCheckout.Value);

        ProductItem first = shelf.GetAvailableProduct();
        first.IsAtCheckout.Value = true;
        // A product already at the checkout is skipped when the shelf hands one out.
        Assert.NotSame(first, shelf.GetAvailableProduct());
    }

    [Fact]
    public void ChangeBill_GoesBackIntoTheRegister()
    {
        GameHost game = Hosted();
        Assert.Contains("Prompt: [E] Убрать $5 обратно в кассу", Do(game, "walk Counter", "face ChangeBill"));
        // $100 plus the $5 bill gives $105, and the bill is no longer found.
        Assert.Contains("Balance: $105.00", Do(game, "press e"));
        Assert.Null(Find<MoneyItem>("ChangeBill"));
    }

    [Fact]
    public void Clock_RunsAndPastMidnightStartsADayWithHungryFish()
    {
        Assert.Contains("Time: 08:00", Do(Hosted(), "wait 0"));
        // The clock starts at 08:00 and runs one game hour per 60 s.
        Assert.Contains("Time: 09:00", Do(Hosted(), "wait 60"));
        GameHost game = FishInTank(out FishItem fish);
        Assert.Contains("Day: День 1", Do(game, "press f1"));
        // Sixteen skipped hours from 08:00 reach 24:00, which rolls over to 00: of day 2 and makes
        // the tank's fish hungry.
        string log = Do(game, Enumerable.Repeat("click SkipHourButton", 16).ToArray());
        Assert.Contains("Day: День 2", log);
        Assert.Contains("Time: 00:", log);
        Assert.True(fish.FishBehaviour.IsHungry.Value);
    }

    [Fact]
    public void DebugMenu_TogglesWithF1_SkipsAnHour_AndCloses()
    {
        GameHost game = Hosted();
        Assert.Contains("SkipHourButton", Do(game, "press f1"));
        // The open debug menu frees the cursor and closing it locks the cursor again; F1 toggles
        // the menu both ways.
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Contains("Time: 09:00", Do(game, "click SkipHourButton"));
        Assert.DoesNotContain("SkipHourButton", Do(game, "click CloseDebugButton"));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Contains("SkipHourButton", Do(game, "press f1"));
        Assert.DoesNotContain("SkipHourButton", Do(game, "press f1"));
    }

    [Fact]
    public void Aquarium_FishSwimsInTheTank_AndIsTakenOutThroughTheView()
    {
        GameHost game = FishInTank(out FishItem fish);
        Bounds tank = Find<Collider>("Aquarium").bounds;
        Vector3 released = fish.transform.position;
        // Over ten seconds in half-second steps, the fish must stay inside the tank's bounds at
        // every step and end away from where it was released.
        for (int i = 0; i < 20; i++)
        {
            Do(game, "wait 0.5");
            Assert.True(tank.Contains(fish.transform.position));
        }
        Assert.NotEqual(released, fish.transform.position);

        // E at the tank opens the fish view, and Take closes it and hands over the fish. The next
        // E puts the fish back, the E after that reopens the view, and the right mouse button
        // closes it.
        Assert.Contains("FishName: Рыбка", Do(game, "press e"));
        Assert.DoesNotContain("TakeFishButton", Do(game, "click TakeFishButton"));
        Assert.Same(fish, Player.HeldItem);
        Do(game, "press e");
        Assert.Contains("TakeFishButton", Do(game, "press e"));
        Assert.DoesNotContain("TakeFishButton", Do(game, "press mouse1"));
    }

    [Fact]
    public void Feeding_HungryFishSwimToTheFoodAndEat()
    {
        GameHost game = FishInTank(out FishItem fish);
        Do(game, "press f1", "click MakeHungryButton", "press f1");
        Assert.True(fish.FishBehaviour.IsHungry.Value);
        // Carrying the food to the tank and waiting 5 s lets the fish eat: hunger clears and no
        // food is left.
        Do(game, "walk Computer", "face FishFood(Clone)", "press e", "walk Aquarium", "face Aquarium", "press e", "wait 5");
        Assert.False(fish.FishBehaviour.IsHungry.Value);
        Assert.Empty(All<FishFood>());
    }

    [Fact]
    public void Blueprint_BuildsAShelfOnOpenFloor()
    {
        GameHost game = Hosted();
        Assert.Contains("[E] Взять чертеж", Do(game, "face Blueprint"));
        string held = Do(game, "press e");
        Assert.Contains("SecondAction: [ПКМ] Построить", held);
        Assert.Contains("ZoneMarker", held);
        Do(game, "face Cat");
        // Aimed at open floor, the right mouse button builds a Shelf(Clone), rebuilds the NavMesh,
        // hides the zone marker and uses up the blueprint.
        string built = Do(game, "press mouse1");
        Assert.Contains("NavMesh: built", built);
        Assert.DoesNotContain("ZoneMarker", built);
        Assert.Null(Find<BlueprintItem>("Blueprint"));
        Assert.NotNull(Find<DisplayShelf>("Shelf(Clone)"));
    }

    [Fact]
    public void Blueprint_BuildsNothingOnAnObstacle()
    {
        GameHost game = Hosted();
        // Aimed at an obstacle, nothing is built: there is no NavMesh rebuild and the blueprint
        // stays in the scene.
        string log = Do(game, "face Blueprint", "press e", "walk Obstacle", "face Obstacle", "press mouse1");
        Assert.DoesNotContain("NavMesh: built", log);
        Assert.NotNull(Find<BlueprintItem>("Blueprint"));
    }
}

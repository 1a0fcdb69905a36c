using UnityEngine;
using Xunit;

// Job 11: the shop around the shelf: slots bought with shekels, equipping and unequipping.
public class ShopTests
{
    static TrapShelfUpgradeButton SlotButtons(CastleFixture f)
    {
        TrapShelfUpgradeButton button = CastleFixture.Add<TrapShelfUpgradeButton>("TrapShelfUpgradeButton");
        Popup popup = CastleFixture.Add<Popup>("Popup");
        popup.gameObject.SetActive(false);
        TrapShelfUpgradeConfirmButton confirm = CastleFixture.Add<TrapShelfUpgradeConfirmButton>("Confirm", popup.transform);
        confirm.popup = popup;
        confirm.costLab = CastleFixture.Add<UILabel>("Cost", confirm.transform);
        button.popup = popup;
        button.confirmButton = confirm;
        return button;
    }

    [Fact]
    public void FirstExtraSlotIsFreeAndTheNextCostsShekels()
    {
        CastleFixture f = CastleFixture.Build(7);
        TrapShelfUpgradeButton button = SlotButtons(f);
        Game.shekels = globalData.Encryptnum(1000);
        Host.Step();

        Host.SendMessageTo(button.gameObject, "OnClick");
        Assert.Empty(Host.Exceptions);
        Assert.Equal(5, TrapShelf.spaces);
        Assert.Equal(1000, globalData.Decryptionnum(Game.shekels));

        button.confirmButton.transform.parent.gameObject.SetActive(true); // the confirm popup opens
        Host.SendMessageTo(button.confirmButton.gameObject, "OnClick");
        Assert.Equal(6, TrapShelf.spaces);
        Assert.Equal(1000 - 750, globalData.Decryptionnum(Game.shekels));
    }

    [Fact]
    public void ClickingAShelfIconInTheShopUnequipsIt()
    {
        CastleFixture f = CastleFixture.Build(8);
        f.trapShelf.ToShop();
        f.trapShelf.ToggleTrap(TrapType.Spikes);
        f.trapShelf.ToggleTrap(TrapType.Crossbow);
        Host.Step();

        Host.SendMessageTo(f.trapShelf.GetTrap(TrapType.Spikes).gameObject, "OnClick");

        Assert.False(f.trapShelf.Contains(TrapType.Spikes));
        Assert.True(f.trapShelf.Contains(TrapType.Crossbow));
        Assert.Equal(1, f.trapShelf.Count);
    }
}

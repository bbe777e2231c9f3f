/*
 * Shows or hides a product box sprite on a sell lift. When shown, the box artwork comes from fruit
 * settings keyed by the first fruit component for simple fruit. For other types it comes from
 * product settings keyed by product type, except that Any and None keep the current sprite. The
 * box is hidden at start and again whenever the lift animation fires its middle event.
 */
using UnityEngine;

public class SellLift : BaseBehaviour
{
    public SellLiftAnimationController sellLiftAnimationController;

    public TimeState stateUsed;

    public tk2dSprite spriteInbox;

    /// <summary>
    /// Does nothing without a box sprite, and hiding only disables the renderer. With no settings
    /// manager, or when a settings lookup returns null, the box shows whatever sprite it already
    /// had.
    /// </summary>
    public void ShowInbox(bool show, BaseProduct product = null)
    {
        if (spriteInbox == null)
        {
            return;
        }

        if (!show)
        {
            spriteInbox.renderer.enabled = false;
            return;
        }

        spriteInbox.renderer.enabled = true;

        if (Service.GameService.instance.fruitSettingsManager != null)
        {
            if (product.productType == Service.ProductTypes.SimpleFruit)
            {
                FruitSettings fruitSettings = Service.GameService.instance.fruitSettingsManager.GetSettings(product.fruitComponents[0].componentType);

                if (fruitSettings != null)
                {
                    spriteInbox.SwitchCollectionAndSprite(fruitSettings.boxSettings.spriteCollection.spriteCollection, fruitSettings.boxSettings.spriteCollection.spriteCollection.GetSpriteIdByName(fruitSettings.boxSettings.spriteName));
                }
            }
            else if (product.productType != Service.ProductTypes.Any && product.productType != Service.ProductTypes.None)
            {
                ProductSettings productSettings = Service.GameService.instance.fruitSettingsManager.GetSettings(product.productType);

                if (productSettings != null)
                {
                    spriteInbox.SwitchCollectionAndSprite(productSettings.boxSettings.spriteCollection.spriteCollection, productSettings.boxSettings.spriteCollection.spriteCollection.GetSpriteIdByName(productSettings.boxSettings.spriteName));
                }
            }
        }
    }

    private void MiddleHandler()
    {
        ShowInbox(false);
    }

    protected override void _Start()
    {
        base._Start();

        if (sellLiftAnimationController != null)
        {
            sellLiftAnimationController.onMiddleAnimation += MiddleHandler;
        }

        ShowInbox(false);
    }
}

/*
 * Builds a level from an XML descriptor and writes an object tree back out as XML. Export walks
 * ContextItem components depth first, writing one element per item with its attributes, with
 * Position and Scale refreshed from the local transform. Build parses the XML and dispatches each
 * element by tag name to a builder. The builder instantiates the prefab named by prefabName under
 * the current parent and sets position and scale; some builders then recurse into child elements.
 * Elements with unknown names, along with text and comment nodes, produce nothing, and their
 * subtrees are skipped. Pot and Plant building hand controllers to each other through instance
 * fields.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;

public class XMLContextBuilder : BaseContextBuilder
{
    public const string TAG_CONTEXT = "Context";
    private const string TAG_SHOP_LAUNCHER = "ShopLauncher";
    private const string TAG_SCENE = "Scene";
    private const string TAG_QUESTS = "Quests";
    private const string TAG_PRICES = "Prices";
    private const string TAG_POT = "Pot";
    private const string TAG_PLANT = "Plant";
    private const string TAG_TOOLBOX = "Toolbox";
    private const string TAG_SEED = "Seed";
    private const string TAG_BASKET = "Basket";
    private const string TAG_POT_STAND = "PotStand";

    private const string ATTR_PREFAB_NAME = "prefabName";
    private const string ATTR_IS_FREE = "isFree";
    private const string ATTR_START_STATE_INDEX = "startStateIndex";
    private const string ATTR_START_WATER_CAPACITY_COUNTER = "startWaterCapacityCounter";
    private const string ATTR_POSITION = "Position";
    private const string ATTR_SCALE = "Scale";

    /// <summary>
    /// Names of every known tag and attribute; STagAllowedAttributes gives the subset valid for
    /// each tag.
    /// </summary>
    public static string[] ContextTags = new string[]{ TAG_CONTEXT, TAG_SHOP_LAUNCHER, TAG_SCENE, TAG_QUESTS, TAG_PRICES, TAG_POT, TAG_PLANT, TAG_TOOLBOX, TAG_SEED, TAG_BASKET, TAG_POT_STAND };
    public static string[] ContextAttributes = new string[]{ ATTR_PREFAB_NAME, ATTR_IS_FREE, ATTR_START_STATE_INDEX, ATTR_START_WATER_CAPACITY_COUNTER, ATTR_POSITION, ATTR_SCALE };

    /// <summary>
    /// Context allows no attributes and falls through to the empty array, as does any unknown tag
    /// name.
    /// </summary>
    public static string[] STagAllowedAttributes ( string tagName )
    {
        switch ( tagName )
        {
            case TAG_CONTEXT:
                break;
            case TAG_SHOP_LAUNCHER:
                return new string[]{ ATTR_PREFAB_NAME };
            case TAG_SCENE:
                return new string[]{ ATTR_PREFAB_NAME };
            case TAG_QUESTS:
                return new string[]{ ATTR_PREFAB_NAME };
            case TAG_PRICES:
                return new string[]{ ATTR_PREFAB_NAME };
            case TAG_POT:
                return new string[]{ ATTR_PREFAB_NAME, ATTR_IS_FREE, ATTR_POSITION, ATTR_SCALE };
            case TAG_PLANT:
                return new string[]{ ATTR_PREFAB_NAME, ATTR_POSITION, ATTR_SCALE, ATTR_START_STATE_INDEX, ATTR_START_WATER_CAPACITY_COUNTER };
            case TAG_TOOLBOX:
                return new string[]{ ATTR_PREFAB_NAME, ATTR_POSITION, ATTR_SCALE };
            case TAG_SEED:
                return new string[]{ ATTR_PREFAB_NAME, ATTR_POSITION, ATTR_SCALE };
            case TAG_BASKET:
                return new string[]{ ATTR_PREFAB_NAME, ATTR_POSITION, ATTR_SCALE };
            case TAG_POT_STAND:
                return new string[]{ ATTR_PREFAB_NAME, ATTR_POSITION, ATTR_SCALE };
        }

        return new string[]{};
    }

    /// <summary>
    /// The text is built before the try, so an exception while walking the tree reaches the caller.
    /// Only a failed write is logged and turned into false. Output is UTF-8 under
    /// Application.dataPath in dev/config/Resources, named by contextName.
    /// </summary>
    public static bool SExportItems ( string contextName, ContextItem context )
    {
        var sb = new StringBuilder();
        __ExportRecursively( context, sb );

        try {
            System.IO.File.WriteAllText( Application.dataPath + "/dev/config/Resources/" + contextName, sb.ToString(), System.Text.Encoding.UTF8 );
            return true;
        } catch ( Exception ex ) {
            UnityEngine.Debug.LogError( "[ContextManager.SExportItems] ex: " + ex.Message );
        }

        return false;
    }

    private static void __ExportRecursively ( ContextItem item, StringBuilder sb )
    {
        // GetComponentsInChildren returns the item itself as well as its descendants. The loop
        // below skips the item and anything not directly parented to it, leaving each descendant
        // to its own parent's call.
        var children = item.GetComponentsInChildren<ContextItem>();
        sb.AppendFormat( "<{0}", item.tagName );
        {   
            foreach ( var attr in item.attrs ) {
                // Position and Scale are recomputed from the transform just before writing; every
                // other attribute is written with its stored value.
                __SetupAttribute( item, attr );
                sb.AppendFormat( " {0}=\"{1}\"", attr.attrName, attr.attrValue );
            }
        }
        sb.Append( ">" );
        sb.AppendLine();

        if ( children != null && children.Length > 0 ) {
            foreach ( var child in children ) {
                if ( child == item ) continue;
                if ( child.transform.parent != item.transform ) continue;
                __ExportRecursively( child, sb );
            }
        }

        sb.AppendFormat( "</{0}>", item.tagName );
        sb.AppendLine();
    }

    private static void __SetupAttribute ( ContextItem item, ContextItemAttribute attr )
    {
        switch ( attr.attrName ) {
            case ATTR_POSITION: {
                // Components are joined by single spaces, such as "1 2.5 0", the format that
                // _GetPosition and _GetScale split apart again.
                attr.attrValue = "" + item.transform.localPosition.x + " " + item.transform.localPosition.y + " " + item.transform.localPosition.z;
                break;
            }
            case ATTR_SCALE: {
                attr.attrValue = "" + item.transform.localScale.x + " " + item.transform.localScale.y + " " + item.transform.localScale.z;
                break;
            }
        }
    }

    /// <summary>
    /// Only XML descriptors are handled; anything else returns false before the base builder runs.
    /// </summary>
    public override bool Build(IContextDescriptor descriptor, Transform parent)
    {
        if ( descriptor.type != ContextDescriptorTypes.XML ) return false;
        base.Build( descriptor, parent );

        var xmlDescriptor = descriptor as XMLContextDescriptor;
        XmlDocument doc = new XmlDocument();
        // With no resolver, external DTDs and entities are not fetched while the text is loaded.
        doc.XmlResolver = null;
        doc.LoadXml( xmlDescriptor.xml );

        // Only the document's root element is built, so an XML declaration or comment before it
        // is skipped.
        _BuildRecursive( doc.DocumentElement, parent );

        return true;
    }

    /// <summary>
    /// Returns the created object, or null for Context, unknown names and failed builds. Text and
    /// comment nodes have names such as #text and fall through here, so attributes are only read
    /// from matching elements.
    /// </summary>
    private GameObject _BuildRecursive ( XmlNode node, Transform parent ) {
        GameObject go = null;
        switch ( node.Name )
        {
            case TAG_CONTEXT:
                _BuildContext( node, parent );
                break;
            case TAG_SCENE:
                go = _BuildScene( node, parent );
                break;
            case TAG_POT:
                go = _BuildPot( node, parent );
                break;
            case TAG_PLANT:
                go = _BuildPlant( node, parent );
                break;
            case TAG_QUESTS:
                go = _BuildQuests( node, parent );
                break;
            case TAG_PRICES:
                go = _BuildPrices( node, parent );
                break;
            case TAG_SHOP_LAUNCHER:
                go = _BuildShopLauncher( node, parent );
                break;
            
            case TAG_TOOLBOX:
                go = _BuildToolbox( node, parent ); 
                break;
            case TAG_SEED:
                go = _BuildSeed( node, parent );
                break;
            case TAG_BASKET:
                go = _BuildBasket( node, parent );
                break;
            case TAG_POT_STAND:
                go = _BuildPotStand( node, parent );
                break;
        }

        return go;
    }

    /// <summary>
    /// Returns false when the name is empty, the attribute is missing or its value is empty, so
    /// callers keep their defaults in all three cases.
    /// </summary>
    private bool _GetAttr ( XmlNode goNode, string attrName, out string attrValue ) {
        attrValue = null;
        if ( string.IsNullOrEmpty(attrName) == true ) { return false; }
        XmlNode attrNode = goNode.Attributes.GetNamedItem( attrName );
        if ( attrNode == null || string.IsNullOrEmpty(attrNode.Value) == true ) { return false; }

        attrValue = attrNode.Value;
        return true;
    }

    private bool _LoadPrefab ( XmlNode goNode, out UnityEngine.Object obj) {
        obj = null;
        string prefabName = null;
        if ( _GetAttr( goNode, ATTR_PREFAB_NAME, out prefabName ) == false ) { return false; }

        // Returns true once a prefabName is present, whatever LoadFromResources gives back.
        obj = Service.ResourcesService.instance.resourceManager.LoadFromResources( prefabName );

        return true;
    }

    private Vector3 _GetPosition ( XmlNode goNode ) {
        Vector3 pos = Vector3.zero;
        string posStr = null;
        if ( _GetAttr( goNode, ATTR_POSITION, out posStr ) == false ) { return pos; }

        // Needs exactly three space-separated parts, otherwise the zero vector is returned. A part
        // that fails to parse becomes 0, because TryParse writes the default. Examples: "1 2.5 x"
        // gives (1, 2.5, 0), and "1 2" gives (0, 0, 0).
        var posComps = posStr.Split( new char[1]{ ' ' } );
        if ( posComps.Length != 3 ) { return pos; }

        float.TryParse( posComps[0], out pos.x );
        float.TryParse( posComps[1], out pos.y );
        float.TryParse( posComps[2], out pos.z );
        return pos;
    }

    private Vector3 _GetScale ( XmlNode goNode ) {
        Vector3 scale = Vector3.one;
        string scaleStr = null;
        if ( _GetAttr( goNode, ATTR_SCALE, out scaleStr ) == false ) { return scale; }

        // Same rules as position, but a wrong part count falls back to (1, 1, 1). A single bad
        // part still becomes 0, so "2 x 2" gives (2, 0, 2).
        var scaleComps = scaleStr.Split( new char[1]{ ' ' } );
        if ( scaleComps.Length != 3 ) { return scale; }

        float.TryParse( scaleComps[0], out scale.x );
        float.TryParse( scaleComps[1], out scale.y );
        float.TryParse( scaleComps[2], out scale.z );
        return scale;
    }

    /// <summary>
    /// Places the named prefab's instance under the parent, then applies local position and scale;
    /// returns null only when prefabName is absent.
    /// </summary>
    private GameObject _BuildCommon( XmlNode goNode, Transform parent ) {
        UnityEngine.Object obj = null;
        if ( _LoadPrefab( goNode, out obj ) == false ) { return null; }

        // LoadFromResources already gives an instantiated copy.
        var go = obj as GameObject;
        go.transform.parent = parent;
        go.transform.localPosition = _GetPosition( goNode );
        go.transform.localScale = _GetScale( goNode );

        return go;
    }

    /// <summary>
    /// Non-element children reach _BuildRecursive too and simply produce nothing.
    /// </summary>
    private void _BuildChildren ( XmlNode goNode, Transform parent ) {
        if ( goNode.HasChildNodes ) {
            foreach ( XmlNode childNode in goNode.ChildNodes) {
                _BuildRecursive( childNode, parent );
            }
        }
    }

    /// <summary>
    /// Context creates no object, so its children attach directly to the builder's parent.
    /// </summary>
    private void _BuildContext ( XmlNode goNode, Transform parent ) {
        _BuildChildren( goNode, parent );
    }

    /// <summary>
    /// Unlike Context, a scene's children are built under the scene object itself.
    /// </summary>
    private GameObject _BuildScene ( XmlNode goNode, Transform parent ) {
        GameObject go = _BuildCommon( goNode, parent );
        if ( go == null ) { return null; }

        if ( goNode.HasChildNodes ) {
            foreach ( XmlNode childNode in goNode.ChildNodes) {
                _BuildRecursive( childNode, go.transform );
            }
        }
        return go;
    }

    private GameObject _BuildPot ( XmlNode goNode, Transform parent ) {
        GameObject go = _BuildCommon( goNode, parent );
        if ( go == null ) { return null; }

        // Free is the default when the attribute is missing or empty. A present but unparsable
        // value gives false, because TryParse writes false on failure, so isFree="yes" makes the
        // pot occupied.
        bool isFree = true;
        string isFreeStr = null;
        if ( _GetAttr( goNode, ATTR_IS_FREE, out isFreeStr ) == true ) {
            bool.TryParse( isFreeStr, out isFree );
        }

        _SetupPot( goNode, go, isFree );
        return go;
    }

    /// <summary>
    /// Shared between pot and plant building: _SetupPlant fills the plant fields while a plant is
    /// built, and _SetupPot reads them right after. A plant is therefore linked to a pot only when
    /// it is built from _SetupPot.
    /// </summary>
    private PotActionController _potActionController = null;
    private PlantActionController _plantActionController = null;
    private Plant _plant = null;
    /// <summary>
    /// Only an occupied pot gets a plant. Its first Plant child element is built under the pot, the
    /// pot and plant controllers are linked both ways, and the pot starts in NOT_EMPTY. Any missing
    /// piece ends the setup without error, and other child elements are not built.
    /// </summary>
    private void _SetupPot ( XmlNode potNode, GameObject goPot, bool isFree ) {
        if ( isFree == false ) {
            _potActionController = goPot.GetComponent<PotActionController>();
            if ( _potActionController == null ) { return; }
            
            var plantNode = potNode.SelectSingleNode( TAG_PLANT );
            if ( plantNode == null ) { return; }
            
            var goPlant = _BuildRecursive( plantNode, goPot.transform );
            if ( goPlant == null) { return; }

            if ( _plantActionController == null || _plant == null ) { return; }

            _potActionController.childActionController = _plantActionController;
            _plantActionController.parentActionController = _potActionController;

            _potActionController.stateManager.startStateIndex = (int)PotState.NOT_EMPTY;
        }
    }

    private GameObject _BuildPlant ( XmlNode goNode, Transform parent ) {
        GameObject go = _BuildCommon( goNode, parent );
        if ( go == null ) { return null; }

        // These defaults apply when an attribute is missing or empty; an unparsable value becomes
        // 0.
        int startStateIndex = 0, startWaterCapacityCounter = 1;
        string startStr = null;
        if ( _GetAttr( goNode, ATTR_START_STATE_INDEX, out startStr ) == true ) {
            int.TryParse( startStr, out startStateIndex );
        }
        if ( _GetAttr( goNode, ATTR_START_WATER_CAPACITY_COUNTER, out startStr ) == true) {
            int.TryParse( startStr, out startWaterCapacityCounter );
        }
        _SetupPlant( goNode, go, startStateIndex, startWaterCapacityCounter );

        // A prefab lacking Plant or PlantActionController is destroyed and the shared fields are
        // cleared, so a pot cannot link to it.
        if ( _plantActionController == null || _plant == null ) { 
            GameObject.Destroy( go );
            _plantActionController = null; _plant = null;
            return null;
        }

        // The plant's grow place replaces any position taken from the Position attribute.
        go.transform.localPosition = _plant.growPlace;

        return go;
    }

    private void _SetupPlant ( XmlNode plantNode, GameObject goPlant, int startStateIndex, int startWaterCapacityCounter ) {
        _plantActionController = goPlant.GetComponent<PlantActionController>();
        _plant = goPlant.GetComponent<Plant>();
        if ( _plant == null || _plantActionController == null ) {
            return;
        }
    }

    private GameObject _BuildQuests ( XmlNode goNode, Transform parent ) {
        return _BuildCommon( goNode, parent );
    }

    private GameObject _BuildPrices ( XmlNode goNode, Transform parent ) {
        return _BuildCommon( goNode, parent );
    }

    private GameObject _BuildShopLauncher ( XmlNode goNode, Transform parent ) {
        return _BuildCommon( goNode, parent );
    }

    private GameObject _BuildToolbox ( XmlNode goNode, Transform parent ) {
        var toolbox = _BuildCommon( goNode, parent );
        if ( toolbox != null ) {
            // The instance is renamed to the tag name whatever prefab was used, and its child
            // elements are built under it.
            toolbox.name = TAG_TOOLBOX;
            _BuildChildren( goNode, toolbox.transform );
        }
        return toolbox;
    }

    private GameObject _BuildSeed ( XmlNode goNode, Transform parent ) {
        return _BuildCommon( goNode, parent );
    }

    private GameObject _BuildBasket ( XmlNode goNode, Transform parent ) {
        return _BuildCommon( goNode, parent );
    }

    private GameObject _BuildPotStand ( XmlNode goNode, Transform parent ) {
        var potStand = _BuildCommon( goNode, parent );
        if ( potStand != null ) {
            // Child elements are built under the stand's transform.
            _BuildChildren( goNode, potStand.transform );
        }
        return potStand;
    }
}

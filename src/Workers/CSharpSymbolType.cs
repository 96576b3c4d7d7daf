namespace TownOfImpostors.Workers
{
    /// <summary>
    /// Which button class ModelPredicateWorker.CreateCustomButton builds.
    /// </summary>
    public enum CSharpSymbolType
    {
        BUTTON_TYPE_PRINTER,
        BUTTON_TYPE_LISTENER,
        BUTTON_TYPE_MAP,
        BUTTON_TYPE_OBJECT,
        BUTTON_TYPE_PRODUCER,
        BUTTON_TYPE_REF,
        BUTTON_TYPE_STRATEGY,
        BUTTON_TYPE_COLLECTION,
        BUTTON_TYPE_PUBLISHER,
        BUTTON_TYPE_FACTORY,
        BUTTON_TYPE_DESCRIPTOR,
        BUTTON_TYPE_CONSUMER,
        BUTTON_TYPE_FILTER,
        BUTTON_TYPE_DEFINITION,
        BUTTON_TYPE_SCHEMA,
        BUTTON_TYPE_STRUCT,
        BUTTON_TYPE_DECORATOR,
        BUTTON_TYPE_ATTRIBUTE,
        BUTTON_TYPE_REQUEST,
        BUTTON_TYPE_ISSUER
    }
}

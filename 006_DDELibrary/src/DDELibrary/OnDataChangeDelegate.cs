/*
 * Defines a callback type that takes a conversation id, an item id and a string value.
 */
namespace DDELibrary
{
    public delegate void OnDataChangeDelegate(int conv_id, int item_id, string value);
}

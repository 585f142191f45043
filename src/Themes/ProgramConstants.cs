/*
 * Holds the pointer distance threshold used to decide when a drag-and-drop starts.
 */
namespace melleVan.Themes
{
class ProgramConstants
{
    public const double DragAndDrop_TriggerDistance = 3.0;
}
}

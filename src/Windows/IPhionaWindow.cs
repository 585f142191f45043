namespace melleVan.Windows
{
}

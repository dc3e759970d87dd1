namespace Call911.Generators
{
}

namespace Call911.Services
{
}

namespace Call911.Victim
{
}

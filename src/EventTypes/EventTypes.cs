namespace EventTypes
{
}

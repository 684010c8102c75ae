// Stand-in for the Pomelo .NET client (AdvancedPomeloClient).
namespace Pomelo { }

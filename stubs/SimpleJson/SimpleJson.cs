// Stand-in for SimpleJson: JSON objects and arrays.
namespace SimpleJson { }

// Stand-in for NGUI: the widgets the game's screens call.

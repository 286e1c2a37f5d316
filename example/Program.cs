// The start: builds the level and plays it to its end.
Level.Build().Play();

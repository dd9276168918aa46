# Installs a tracker on a server: its signal entities come with the standard data model and get their base members
# from the base signal script run before this one, so nothing more is needed.

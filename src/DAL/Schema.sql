-- The management database (PostgreSQL) read through the apiService connection string.
-- Licences are issued outside this service: no rows ship here.

CREATE TABLE IF NOT EXISTS license (
    id            serial  PRIMARY KEY,
    web_api_key   uuid    NOT NULL UNIQUE,
    membership_id text    NOT NULL,
    site_id       integer NOT NULL,
    search_mode   integer NOT NULL DEFAULT 0,
    public_key    text,
    encrypt       integer NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS license_access_definition (
    id                   serial  PRIMARY KEY,
    license_id           integer NOT NULL,
    controller_name      text    NOT NULL,
    method_name          text    NOT NULL,
    portfolio_search_ref text    NOT NULL
);

CREATE TABLE IF NOT EXISTS default_search (
    id       serial  PRIMARY KEY,
    site_id  integer NOT NULL,
    criteria text    NOT NULL
);

CREATE TABLE IF NOT EXISTS client_site_detail (
    site_id          integer PRIMARY KEY,
    has_media_agency boolean,
    has_nielsen_area boolean,
    has_postcode     boolean
);
